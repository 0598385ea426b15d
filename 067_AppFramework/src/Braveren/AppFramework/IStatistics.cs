namespace Braveren.AppFramework
{
    /// <summary>
    /// Usage statistics of the running program.
    /// </summary>
    public interface IStatistics : IPublicInterface
    {
        void ReportUptimeActivity(ActivityType type);

        /// <summary>Milliseconds since the last activity of the type.</summary>
        double GetLastActivity(ActivityType type);

        /// <summary>How far the mouse moved and how many moves it made lately.</summary>
        void GetMouseStatistics(out double distance, out int count);

        /// <summary>Milliseconds the program has been running.</summary>
        double QueryUptime();

        /// <summary>Passes on a request to empty the caches.</summary>
        void FlushCacheRequest(object hint);

        /// <summary>Suspends or resumes the background work while the user is busy.</summary>
        void ControlBackgroundActivity(bool suspend, object reason);
    }
}
