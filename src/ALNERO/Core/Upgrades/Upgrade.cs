using static ALNERO.Entity.Pickable;

namespace ALNERO.Core.Upgrades
{
	/// <summary>
	/// Levels of one pickable's upgrades. The manager keeps these and raises the levels, so a
	/// holder always reads the current prices. A price at the top level is 0.
	/// </summary>
	public class Upgrade
	{
		public PickableType PickableType;
		public int SpawnRateLevel;
		public int MaxRateLevel;
		public int ValueLevel;
		public int MaxValueLevel;

		public int NextSpawnPrice
		{
			get
			{
				return UpgradesManager.GetNextLevelPrice(SpawnRateLevel, MaxRateLevel);
			}
		}

		public int NextValuePrice
		{
			get
			{
				return UpgradesManager.GetNextLevelPrice(ValueLevel, MaxValueLevel);
			}
		}
	}
}
