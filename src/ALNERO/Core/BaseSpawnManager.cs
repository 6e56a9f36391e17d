/*
 * Base for spawners: derived classes implement start, spawn and despawn, and all of them share the
 * same spawn-point choice, which follows a per-spawnable random chance.
 */
using ALNERO.Entity;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ALNERO.Core
{
    public abstract class BaseSpawnManager
    {
        protected Player _targetPlayer;
        protected Transform[] _spawnPositionTransforms;

        public abstract void StartSpawning();

        protected abstract void Spawn(int count = 1);

        protected abstract void Despawn(MonoBehaviour component);

        /// <summary>
        /// Returns a random spawn point, or with chance one minus GetRandomSpawnChance the first
        /// point within 15 degrees of the player's facing. For example, with chance 0.3 a roll of
        /// 0.8 tries the points ahead. _spawnPositionTransforms must not be empty.
        /// </summary>
        protected virtual Vector3 GetSpawnPosition(ISpawnable spawnable)
        {
            var rnd = Random.Range(0f, 1f);
            if (rnd > spawnable.GetRandomSpawnChance())
            {
                for (var i = 0; i < _spawnPositionTransforms.Length; i++)
                {
                    if (Vector3.Angle(_targetPlayer.transform.forward,
                            _spawnPositionTransforms[i].position - _targetPlayer.transform.position) < 15)
                    {
                        if (this is PickablesManager)
                        {
                            Debug.Log(_spawnPositionTransforms[i].gameObject.name);
                        }

                        return _spawnPositionTransforms[i].position;
                    }
                }

                return _spawnPositionTransforms[Random.Range(0, _spawnPositionTransforms.Length)].position;
            }

            return _spawnPositionTransforms[Random.Range(0, _spawnPositionTransforms.Length)].position;
        }
    }
}
