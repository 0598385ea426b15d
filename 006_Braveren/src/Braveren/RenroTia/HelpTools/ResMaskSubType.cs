namespace Braveren.RenroTia.HelpTools
{
    /// <summary>
    /// Debug levels the help tools write at through ResDebug.
    /// </summary>
    internal static class ResMaskSubType
    {
        public const uint ProjectType = 3;
        public const uint MasterClock = 4;
    }
}
