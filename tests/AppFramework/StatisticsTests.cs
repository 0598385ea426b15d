/*
 * Checks that Statistics records the time of each activity type, and that its background-activity
 * requests reach delegates attached through PublicEvent only while they stay attached.
 */
using System.Threading;
using Braveren.AppFramework;
using Xunit;

namespace Tests.AppFramework
{
    public class StatisticsTests
    {
        [Fact]
        public void ActivitiesAreTimedAndBackgroundRequestsReachTheWatchers()
        {
            Statistics statistics = new Statistics();
            bool? suspended = null;
            ControlBackgroundActivity watcher = (suspend, hint) => suspended = suspend;
            PublicEvent.Attach<ControlBackgroundActivity>(watcher);

            // The pause puts at least 20 ms between constructing Statistics and the User report,
            // so the two values compared below cannot tie.
            Thread.Sleep(20);
            statistics.ReportUptimeActivity(ActivityType.User);
            statistics.ControlBackgroundActivity(true, "busy");
            PublicEvent.Detach<ControlBackgroundActivity>(watcher);
            // This call comes after Detach, so the watcher still holds true from the earlier call,
            // which shows a detached delegate is no longer called.
            statistics.ControlBackgroundActivity(false, "idle");

            Assert.True(statistics.GetLastActivity(ActivityType.User) < statistics.GetLastActivity(ActivityType.Moving));
            Assert.True(suspended);
        }
    }
}
