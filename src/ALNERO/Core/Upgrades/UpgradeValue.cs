using static ALNERO.Entity.Pickable;

namespace ALNERO.Core.Upgrades
{
	/// <summary>
	/// What the current levels give: seconds between spawns and seconds the effect lasts.
	/// </summary>
	public class UpgradeValue
	{
		public PickableType PickableType;
		public float SpawnRate;
		public float Value;
	}
}
