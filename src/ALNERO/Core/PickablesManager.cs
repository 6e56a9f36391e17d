using ALNERO.Entity;
using ALNERO.Utilities;
using System;
using System.Collections;
using UnityEngine;

namespace ALNERO.Core
{
	/// <summary>
	/// Spawns pickables of every type from pools, each type on its own interval, and reports
	/// what the player picks up.
	/// </summary>
	public class PickablesManager : BaseSpawnManager
	{
		#region Properties
		public bool SoundOn;

		public delegate void OnPickablePickedUp(Pickable.PickableType pickableType, int value);
		public event OnPickablePickedUp PickablePickedUp;
		#endregion

		#region Privates
		/// <summary>
		/// Pools and seconds between spawns, both indexed by PickableType. Coins and penalty lines
		/// keep these rates; the upgradable ones are set by ConfigureSpawnRates.
		/// </summary>
		private Pool[] _pools;
		private float[] _spawnRates = { 3f, 10f, 15f, 25f, 20f };

		/// <summary>
		/// Seconds a picked up object stays so its effect and sound can play.
		/// </summary>
		private float _pickedUpDespawnDelay = 1f;
		#endregion

		#region Functions
		public PickablesManager(Player targetPlayer)
		{
			_targetPlayer = targetPlayer;

			var types = (Pickable.PickableType[])Enum.GetValues(typeof(Pickable.PickableType));
			_pools = new Pool[types.Length];
			Transform container = new GameObject("Pickables").transform;
			foreach (var type in types)
			{
				GameObject pickable = Resources.Load("Prefabs/Entities/Pickables/" + type) as GameObject;
				_pools[(int)type] = new Pool(pickable, 2, container);
			}

			Transform spawnPositions = GameObject.FindGameObjectWithTag("SpawnPositionsContainer").transform;
			_spawnPositionTransforms = new Transform[spawnPositions.childCount];
			for (int i = 0; i < _spawnPositionTransforms.Length; i++)
			{
				_spawnPositionTransforms[i] = spawnPositions.GetChild(i);
			}
		}

		public void ConfigureSpawnRates(float bootsRate, float invulnRate, float cardRate)
		{
			_spawnRates[(int)Pickable.PickableType.Boots] = bootsRate;
			_spawnRates[(int)Pickable.PickableType.Invulnerability] = invulnRate;
			_spawnRates[(int)Pickable.PickableType.Card] = cardRate;
		}

		/// <summary>
		/// The spawn loop runs on the player's MonoBehaviour until the player dies.
		/// </summary>
		public override void StartSpawning()
		{
			_targetPlayer.StartCoroutine(HandlePickablesSpawn());
		}

		private IEnumerator HandlePickablesSpawn()
		{
			float[] timers = new float[_spawnRates.Length];
			while (_targetPlayer.State != Unit.UnitState.Dead)
			{
				yield return null;

				for (int i = 0; i < timers.Length; i++)
				{
					timers[i] += Time.deltaTime;
					if (timers[i] >= _spawnRates[i])
					{
						timers[i] = 0;
						Spawn((Pickable.PickableType)i);
					}
				}
			}
		}

		/// <summary>
		/// Spawns coins.
		/// </summary>
		protected override void Spawn(int count = 1)
		{
			for (int i = 0; i < count; i++)
			{
				Spawn(Pickable.PickableType.Bonus);
			}
		}

		protected void Spawn(Pickable.PickableType type)
		{
			Pickable pickable = _pools[(int)type].Get().GetComponent<Pickable>();

			pickable.transform.position = GetSpawnPosition(pickable);
			pickable.Target = _targetPlayer;
			pickable.SoundOn = SoundOn;
			pickable.PickedUp += Pickable_PickedUp;
			pickable.Disabled += Pickable_Disabled;
			pickable.Init();
		}

		private void Pickable_PickedUp(Pickable sender)
		{
			if (PickablePickedUp != null)
				PickablePickedUp(sender.Type, sender.Value);

			if (sender.DespawnAfterPickedUp)
			{
				CommonUtils.InvokeInTime(() => Despawn(sender), sender, _pickedUpDespawnDelay);
			}
		}

		private void Pickable_Disabled(Pickable sender)
		{
			Despawn(sender);
		}

		/// <summary>
		/// Returns the pickable to its pool with its handlers removed.
		/// </summary>
		protected override void Despawn(MonoBehaviour component)
		{
			Pickable pickable = component as Pickable;
			pickable.PickedUp -= Pickable_PickedUp;
			pickable.Disabled -= Pickable_Disabled;
			_pools[(int)pickable.Type].Return(pickable.gameObject);
		}
		#endregion
	}
}
