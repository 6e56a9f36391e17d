using System.Collections.Generic;
using static ALNERO.Entity.Pickable;

namespace ALNERO.Core.Upgrades
{
	/// <summary>
	/// Spawn rate and duration levels of boots, shield and card. Level 1 gives the game's default
	/// rates; each level spawns sooner and lasts longer. Card has a spawn level only.
	/// </summary>
	public class UpgradesManager
	{
		#region Properties
		public delegate void OnUpgradeRequested(PickableType pickableType, bool isValue);
		public delegate void OnUpgraded(PickableType pickableType, bool isValue, int newValue, int maxValue, int newPrice);

		public event OnUpgraded Upgraded;
		#endregion

		#region Privates
		/// <summary>
		/// Price of reaching level index + 1; level 1 is free.
		/// </summary>
		private static readonly int[] _levelPrices = { 0, 100, 200, 400, 800 };

		private static readonly Dictionary<PickableType, float[]> _spawnRates = new Dictionary<PickableType, float[]>
		{
			{ PickableType.Boots, new float[] { 10, 9, 8, 7, 6 } },
			{ PickableType.Invulnerability, new float[] { 15, 14, 13, 12, 11 } },
			{ PickableType.Card, new float[] { 25, 23, 21, 19, 17 } }
		};

		private static readonly Dictionary<PickableType, float[]> _values = new Dictionary<PickableType, float[]>
		{
			{ PickableType.Boots, new float[] { 3, 4, 5, 6, 7 } },
			{ PickableType.Invulnerability, new float[] { 3, 4, 5, 6, 7 } },
			{ PickableType.Card, new float[] { 0 } }
		};

		private Dictionary<PickableType, Upgrade> _upgrades = new Dictionary<PickableType, Upgrade>();
		#endregion

		#region Functions
		/// <param name="levels"> Spawn level first and value level second, per pickable type.</param>
		public UpgradesManager(Dictionary<PickableType, int[]> levels)
		{
			foreach (var pair in levels)
			{
				_upgrades.Add(pair.Key, new Upgrade
				{
					PickableType = pair.Key,
					SpawnRateLevel = pair.Value[0],
					MaxRateLevel = _spawnRates[pair.Key].Length,
					ValueLevel = pair.Value[1],
					MaxValueLevel = _values[pair.Key].Length
				});
			}
		}

		public static int GetNextLevelPrice(int level, int maxLevel)
		{
			return level < maxLevel ? _levelPrices[level] : 0;
		}

		public Upgrade[] GetAllUpgrades()
		{
			return new List<Upgrade>(_upgrades.Values).ToArray();
		}

		public UpgradeValue[] GetValues()
		{
			var result = new List<UpgradeValue>();
			foreach (var upgrade in _upgrades.Values)
			{
				result.Add(new UpgradeValue
				{
					PickableType = upgrade.PickableType,
					SpawnRate = _spawnRates[upgrade.PickableType][upgrade.SpawnRateLevel - 1],
					Value = _values[upgrade.PickableType][upgrade.ValueLevel - 1]
				});
			}

			return result.ToArray();
		}

		public int GetNextUpgradePriceByPickable(PickableType pickableType, bool isValue)
		{
			var upgrade = _upgrades[pickableType];
			return isValue ? upgrade.NextValuePrice : upgrade.NextSpawnPrice;
		}

		/// <summary>
		/// Raises the level by one below the top; at the top nothing happens.
		/// </summary>
		public bool IncreaseIfPossible(PickableType pickableType, bool isValue)
		{
			var upgrade = _upgrades[pickableType];
			int newLevel;
			int maxLevel;

			if (isValue)
			{
				if (upgrade.ValueLevel >= upgrade.MaxValueLevel)
					return false;

				newLevel = ++upgrade.ValueLevel;
				maxLevel = upgrade.MaxValueLevel;
			}
			else
			{
				if (upgrade.SpawnRateLevel >= upgrade.MaxRateLevel)
					return false;

				newLevel = ++upgrade.SpawnRateLevel;
				maxLevel = upgrade.MaxRateLevel;
			}

			if (Upgraded != null)
				Upgraded(pickableType, isValue, newLevel, maxLevel, GetNextUpgradePriceByPickable(pickableType, isValue));

			return true;
		}
		#endregion
	}
}
