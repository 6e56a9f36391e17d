namespace ALNERO.Entity
{
    /// <summary>
    /// Something a spawn manager can place. The chance is how often a fully random spawn point is
    /// used instead of one ahead of the player.
    /// </summary>
    public interface ISpawnable
    {
        float GetRandomSpawnChance();
    }
}
