using System.Diagnostics;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Timing helpers.
    /// </summary>
    public static class GBTools
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>
        /// Milliseconds since the process started using the framework.
        /// </summary>
        public static double GetTime()
        {
            return _clock.Elapsed.TotalMilliseconds;
        }
    }
}
