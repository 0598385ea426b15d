namespace Braveren.TaltaNia
{
    /// <summary>
    /// The ids of the cut effects a player's seek shows (IPlayer.Seek's id); None seeks without one.
    /// </summary>
    public static class CutEditEffect
    {
        public const int None = 0;
    }
}
