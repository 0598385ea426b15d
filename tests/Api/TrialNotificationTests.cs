using System.Reflection;
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.Api
{
    // CallPinnacleNotification asks user32 for the active window before it logs and starts the
    // notifier, which Mono has not; what it rests on here is the check that keeps a registry channel
    // out of the notifier's command line unless it is plain text, "clr" standing in for it.
    public class TrialNotificationTests
    {
        private static bool IsSafe(string channel)
        {
            MethodInfo check = typeof(JalreVia).GetMethod("IsStringSafeForExec", BindingFlags.NonPublic | BindingFlags.Static);
            return (bool)check.Invoke(null, new object[] { channel });
        }

        [Fact]
        public void OnlyAPlainChannelNameReachesTheNotifiersCommandLine()
        {
            Assert.True(IsSafe("clr"));
            Assert.True(IsSafe("Retail 2.0_a-b"));
            Assert.False(IsSafe(string.Empty));
            Assert.False(IsSafe("clr\" -show=\"x"));
            Assert.False(IsSafe("a&calc"));
            Assert.False(IsSafe("a|b"));
        }
    }
}
