/*
 * Keeps three pools of enemies (basic, medium, strong) stocked around the player and sets how many
 * of each may be alive from the current score. The constructor loads the prefabs, builds the pools
 * and collects spawn points. StartSpawning then runs a loop on the player's coroutine host that
 * tops up each tier every half second. Each spawned enemy is subscribed to its own state changes.
 * On death it is unsubscribed, reported through EnemyDied with its reward, and returned to its
 * pool three seconds later, so per-tier counters raised in Spawn fall only after that delay.
 */
using ALNERO.Entity;
using ALNERO.Utilities;
using System;
using System.Collections;
using UnityEngine;

namespace ALNERO.Core
{
	public class EnemiesManager : BaseSpawnManager
	{
		#region Properties
		public bool SoundOn;

		#region Basic Enemies prop
		private Pool _basicEnemiesPool;
		/// <summary>
		/// Cap on basic enemies counted as active. It stays fixed, because OnScoreChanged only
		/// changes the medium and strong caps.
		/// </summary>
		private int _maxActiveBasicEnemies = 4;
		/// <summary>
		/// Raised when Spawn hands out enemies and lowered only when Despawn's delayed pool return
		/// runs.
		/// </summary>
		private int _currentlyActiveBasicEnemies = 0;
		#endregion

		#region Medium Enemies prop
		private Pool _mediumEnemiesPool;
		private int _maxActiveMediumEnemies = 1;
		private int _currentlyActiveMediumEnemies = 0;
		/// <summary>
		/// Medium enemies start appearing at 200 points. Their cap is the score divided by 500,
		/// kept between 1 and the limit of 2.
		/// </summary>
		private int _startSpawnMediumEnemiesScore = 200;
		private int _increaseMaxMediumAmountStep = 500;
		private int _mediumEnemiesLimit = 2;
		/// <summary>
		/// Only ever set to true in this class, so medium spawning stays on once unlocked.
		/// </summary>
		private bool _spawnMediumEnemies = false;
		#endregion

		#region Strong Enemies prop
		private Pool _strongEnemiesPool;
		private int _maxActiveStrongEnemies = 1;
		private int _currentlyActiveStrongEnemies = 0;
		/// <summary>
		/// Strong enemies start at 600 points. The step of 800 is clamped to a limit of 1, so the
		/// strong cap is 1 at every score.
		/// </summary>
		private int _startSpawnStrongEnemiesScore = 600;
		private int _increaseMaxStrongAmountStep = 800;
		private int _strongEnemiesLimit = 1;
		private bool _spawnStrongEnemies = false;
		#endregion

		/// <summary>
		/// Seconds between passes of the spawn loop.
		/// </summary>
		private float _enemySpawnRate = 0.5f;
		#endregion

		/// <summary>
		/// Raised with the dead enemy's reward as soon as it dies, before it goes back to its pool.
		/// </summary>
		public event CommonDelegates.IntArgEventHandler EnemyDied;

		#region Functions

		/// <summary>
		/// Set's up requried things.
		/// </summary>
		/// <param name="targetPlayer"> Player that will be targeted by spawned entities.</param>
		public EnemiesManager(Player targetPlayer)
		{
			_targetPlayer = targetPlayer;

			#region Initialize basic enemies data
			GameObject basicEnemy = Resources.Load("Prefabs/Entities/Enemies/BasicEnemy") as GameObject;
			// Initial pool sizes are 5, 3 and 2, and each pool gets a new scene object as the
			// parent of its instances.
			_basicEnemiesPool = new Pool(basicEnemy, 5, new GameObject("BasicEnemies").transform);
			#endregion

			#region Initialize medium enemies data
			GameObject mediumEnemy = Resources.Load("Prefabs/Entities/Enemies/MediumEnemy") as GameObject;
			_mediumEnemiesPool = new Pool(mediumEnemy, 3, new GameObject("MediumEnemies").transform);
			#endregion

			#region Initialize strong enemies data
			GameObject strongEnemy = Resources.Load("Prefabs/Entities/Enemies/StrongEnemy") as GameObject;
			_strongEnemiesPool = new Pool(strongEnemy, 2, new GameObject("StrongEnemies").transform);
			#endregion

			GameObject spawnPositionsContainer = GameObject.FindGameObjectWithTag("SpawnPositionsContainer");
			// Sized by direct children only; each child marks one spawn point.
			_spawnPositionTransforms = new Transform[spawnPositionsContainer.transform.childCount];

			// GetComponentsInChildren returns the container's own Transform at index 0, which is
			// why the copy below reads from i + 1.
			Transform[] transforms = spawnPositionsContainer.GetComponentsInChildren<Transform>();
			for (int i = 0; i < _spawnPositionTransforms.Length; i++)
			{
				_spawnPositionTransforms[i] = transforms[i + 1];
			}
		}

		public override void StartSpawning()
		{
			// Runs on the player's MonoBehaviour, so the loop depends on that object. Each call
			// starts another independent loop.
			_targetPlayer.StartCoroutine(HandleEnemiesSpawn());
		}

		/// <summary>
		/// Example: at 250 points medium spawning turns on, and 250 / 500 = 0 keeps the cap at 1.
		/// At 1200 points, 1200 / 500 = 2 allows 2 medium, and 1200 / 800 = 1 with strong spawning
		/// on allows 1 strong.
		/// </summary>
		public void OnScoreChanged(int newScore)
		{
			if (newScore >= _startSpawnMediumEnemiesScore)
				_spawnMediumEnemies = true;

			int amountToSpawn = newScore / _increaseMaxMediumAmountStep;
			if (amountToSpawn > 0)
			{
				_maxActiveMediumEnemies = amountToSpawn;
				// The clamp holds the cap at the medium limit however high the score climbs; 5000
				// points gives 10, clamped to 2.
				_maxActiveMediumEnemies = Mathf.Clamp(_maxActiveMediumEnemies, 1, _mediumEnemiesLimit);
			}
			else
			{
				_maxActiveMediumEnemies = 1;
			}

			if (newScore >= _startSpawnStrongEnemiesScore)
				_spawnStrongEnemies = true;

			amountToSpawn = newScore / _increaseMaxStrongAmountStep;
			if (amountToSpawn > 0)
			{
				_maxActiveStrongEnemies = amountToSpawn;
				_maxActiveStrongEnemies = Mathf.Clamp(_maxActiveStrongEnemies, 1, _strongEnemiesLimit);
			}
			else
			{
				_maxActiveStrongEnemies = 1;
			}
		}

		/// <summary>
		/// Sends every active LOD switcher on every active enemy, across all three pools, through
		/// SetBestLodFor with the same fixed argument. Switchers that are inactive in the hierarchy
		/// are skipped.
		/// </summary>
		public void ForceMaxLOD()
		{
			foreach (var item in _basicEnemiesPool.RequestActiveObjects())
			{
				LODSwitcher[] lods = item.GetComponent<Enemy>().LODSwitchers;
				foreach (var lod in lods)
				{
					if (lod.gameObject.activeInHierarchy)
					{
						lod.SetBestLodFor(0.15f);
					}
				}
			}

			foreach (var item in _mediumEnemiesPool.RequestActiveObjects())
			{
				LODSwitcher[] lods = item.GetComponent<Enemy>().LODSwitchers;
				foreach (var lod in lods)
				{
					if (lod.gameObject.activeInHierarchy)
					{
						lod.SetBestLodFor(0.15f);
					}
				}
			}

			foreach (var item in _strongEnemiesPool.RequestActiveObjects())
			{
				LODSwitcher[] lods = item.GetComponent<Enemy>().LODSwitchers;
				foreach (var lod in lods)
				{
					if (lod.gameObject.activeInHierarchy)
					{
						lod.SetBestLodFor(0.15f);
					}
				}
			}
		}

		/// <summary>
		/// Routine used for spawning Enemies randomly.
		/// </summary>	
		private IEnumerator HandleEnemiesSpawn()
		{
			// Never ends on its own; it runs until the hosting coroutine is stopped.
			while (true)
			{
				if (_currentlyActiveBasicEnemies < _maxActiveBasicEnemies)
				{
					// Integer Random.Range excludes its upper bound. With 0 of 4 active it gives 1
					// to 3, clamped to 1 or 2; with 3 active the range is (1, 1), which yields 1,
					// so the total never passes 4.
					int spawnValue = UnityEngine.Random.Range(1, _maxActiveBasicEnemies - _currentlyActiveBasicEnemies);
					spawnValue = Mathf.Clamp(spawnValue, 1, 2);

					Spawn(Enemy.EnemyType.Basic, spawnValue);
				}

				// Medium and strong tiers add at most one enemy per pass, and only after the score
				// has unlocked them.
				if (_spawnMediumEnemies && _currentlyActiveMediumEnemies < _maxActiveMediumEnemies)
				{
					Spawn(Enemy.EnemyType.Medium);
				}

				if (_spawnStrongEnemies && _currentlyActiveStrongEnemies < _maxActiveStrongEnemies)
				{
					Spawn(Enemy.EnemyType.Strong);
				}

				yield return new WaitForSeconds(_enemySpawnRate);
			}
		}
		
		/// <summary>
		/// Spawns instances of Enemy, using Enemy.EnemyType.Basic type.
		/// </summary>
		/// <param name="count"> Amount of entities to spawn.</param>
		protected override void Spawn(int count = 1)
		{
			Spawn(Enemy.EnemyType.Basic, count);
		}

		/// <summary>
		/// Spawns pool objects of a given type.
		/// </summary>
		protected void Spawn(Enemy.EnemyType type, int count = 1)
		{
			Pool enemyPool;
			// The counter rises by the full count before any object leaves the pool, so the next
			// cap check in the spawn loop already sees the new total.
			switch (type)
			{
				case Enemy.EnemyType.Medium:
					enemyPool = _mediumEnemiesPool;
					_currentlyActiveMediumEnemies += count;
					break;
				case Enemy.EnemyType.Strong:
					enemyPool = _strongEnemiesPool;
					_currentlyActiveStrongEnemies += count;
					break;
				// Any type other than Medium or Strong falls back to the basic pool.
				default:
					enemyPool = _basicEnemiesPool;
					_currentlyActiveBasicEnemies += count;
					break;
			}

			for (int i = 0; i < count; i++)
			{
				GameObject newEnemy = enemyPool.Get();
				Enemy enemy = newEnemy.GetComponent<Enemy>();

				enemy.Target = _targetPlayer.PlayerFollowObject;

				#region Random position from spawn points
				// The spawn point is shifted by up to one unit on x and z, so enemies placed at
				// the same point don't stack exactly.
				Vector3 position = GetSpawnPosition(enemy);
				position += new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
				#endregion

				enemy.transform.position = position;

				// Subscribed on every spawn and removed in Despawn, so a reused pooled enemy
				// carries one handler per life.
				enemy.StateChanged += Enemy_StateChanged;

				enemy.transform.LookAt(_targetPlayer.transform);


				enemy.SoundOn = SoundOn;

				#region Initialization
				// Enemy setup runs only after its target, position, facing and sound flag are
				// assigned.
				enemy.Initiate();
				enemy.InitStats();
				enemy.OnSpawned();
				#endregion
			}
		}

		/// <summary>
		/// Kills all active enemies.
		/// </summary>
		public void KillAll()
		{
			// Kill is called on each active enemy. Pools and counters change only when an enemy
			// goes through Despawn.
			foreach (var gameObject in _basicEnemiesPool.RequestActiveObjects())
			{
				gameObject.GetComponent<Enemy>().Kill();
			}
			foreach (var gameObject in _mediumEnemiesPool.RequestActiveObjects())
			{
				gameObject.GetComponent<Enemy>().Kill();
			}
			foreach (var gameObject in _strongEnemiesPool.RequestActiveObjects())
			{
				gameObject.GetComponent<Enemy>().Kill();
			}
		}

		/// <summary>
		/// Only the Dead state leads to a despawn; all other state changes are ignored.
		/// </summary>
		private void Enemy_StateChanged(Unit enemy, Unit.UnitState newState)
		{
			if (newState == Unit.UnitState.Dead)
			{
				Despawn(enemy as Enemy);
			}
		}

		/// <summary>
		/// Despawns enemy, returns it to related pool.
		/// </summary>
		/// <param name="component"> Monobehavour instance that will be returned into appropriate pool.</param>
		protected override void Despawn(MonoBehaviour component)
		{
			// An object that is not an Enemy becomes null through the as cast.
			Despawn(component as Enemy);
		}

		/// <summary>
		/// Despawns single enemy, returns it to Enemy pool.
		/// </summary>
		/// <param name="enemy"> Enemy instance to despawn.</param>
		protected void Despawn(Enemy enemy)
		{
			// Unsubscribed at once, so later state changes of the dying enemy can't despawn it a
			// second time.
			enemy.StateChanged -= Enemy_StateChanged;

			// The pool return and counter decrement wait 3 seconds, so a dead enemy still counts
			// toward its tier's cap until then. The pool is chosen by the enemy's own type, not by
			// the pool it came from.
			CommonUtils.InvokeInTime(() =>
			{
				switch (enemy.TypeOfThisEnemy)
				{
					case Enemy.EnemyType.Basic:
						_basicEnemiesPool.Return(enemy.gameObject);
						_currentlyActiveBasicEnemies--;
						break;
					case Enemy.EnemyType.Medium:
						_mediumEnemiesPool.Return(enemy.gameObject);
						_currentlyActiveMediumEnemies--;
						break;
					case Enemy.EnemyType.Strong:
						_strongEnemiesPool.Return(enemy.gameObject);
						_currentlyActiveStrongEnemies--;
						break;
					default:
						// An enemy with any other type throws inside the delayed callback.
						throw new NotImplementedException("Invalid enemy type.");
				}

			}, enemy, 3f);

			// Fires immediately with the reward, before the delayed pool return.
			if (EnemyDied != null)
				EnemyDied(enemy.Reward);
		}
		#endregion
	}
}
