namespace Braveren.AppFramework
{
    /// <summary>
    /// Debug levels of trace messages, the most important lowest.
    /// </summary>
    public static class Levels
    {
        public const uint Critical = 0u;
        public const uint Error = 1u;
        public const uint Warning = 2u;
        public const uint Warn = Warning;
        public const uint Track = 10u;
        public const uint Verbose = 20u;
    }
}
