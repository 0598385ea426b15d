namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// WPF profiling of the program, switched on by its -profile argument.
    /// </summary>
    public static class WpfProfiler
    {
        public static bool ProfilingEnabled { get; set; }
    }
}
