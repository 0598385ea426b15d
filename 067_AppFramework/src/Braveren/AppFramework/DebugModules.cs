namespace Braveren.AppFramework
{
    /// <summary>
    /// Debug users of program modules, for DebugLog.
    /// </summary>
    public static class DebugModules
    {
        /// <summary>The drawing of waveforms and picons on the timeline.</summary>
        public const uint WAVEFORM = 420u;
    }
}
