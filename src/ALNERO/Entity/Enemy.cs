/*
 * Layers enemy behaviour on top of Unit's: Initiate runs the base setup and caches the
 * EnemyIKController from this object or its children, unless _inited is already set. HandleImpact
 * and Die both use that controller, so Initiate must run before either of them. A kick at a unit
 * that is not Dead comes before the base impact handling, and the controller is told of death only
 * after the base Die has run.
 */
using ALNERO.Other;
using UnityEngine;

namespace ALNERO.Entity
{
    /// <summary>
    /// A competitor that turns toward its target while alive and kicks at any live unit it hits.
    /// </summary>
    public class Enemy : Unit, ISpawnable
    {
        public enum EnemyType
        {
            Basic,
            Medium,
            Strong
        }

        public EnemyType TypeOfThisEnemy;
        /// <summary>
        /// Score given for disqualifying this enemy.
        /// </summary>
        public int Reward;
        public Transform Target;
        public LODSwitcher[] LODSwitchers;
        [Range(0, 1)] public float RandomSpawnPosChance;

        private EnemyIKController _ikController;

        public override void Initiate()
        {
            if (_inited)
            {
                return;
            }

            base.Initiate();

            _ikController = GetComponentInChildren<EnemyIKController>();
        }

        public float GetRandomSpawnChance()
        {
            return RandomSpawnPosChance;
        }

        protected override void Turn()
        {
            if (Target != null)
            {
                // Only the Y angle of the look rotation is kept, so a height difference to the
                // target never tilts the unit. For example, a target lying straight along +X from
                // here gives 90 degrees.
                SetDesiredEulerRotationAngleY(Quaternion.LookRotation(Target.position - transform.position, Vector3.up).eulerAngles.y);
            }

            base.Turn();
        }

        public override void HandleImpact(Unit other, Collision collision)
        {
            if (other.State != UnitState.Dead)
            {
                _ikController.Kick(other.transform);
            }

            base.HandleImpact(other, collision);
        }

        protected override void Die(Vector3 collisionPos)
        {
            base.Die(collisionPos);

            _ikController.OnDied();
        }
    }
}
