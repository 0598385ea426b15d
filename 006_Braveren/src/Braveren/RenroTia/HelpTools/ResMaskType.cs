namespace Braveren.RenroTia.HelpTools
{
    /// <summary>
    /// Debug users the help tools write to through ResDebug.
    /// </summary>
    internal static class ResMaskType
    {
        public const uint StudioType = 805;
        public const uint BraverenPlayer = 806;
    }
}
