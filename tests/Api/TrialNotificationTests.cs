using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.Api
{
    // The trial notifier (048) as the README starts it: its Main has 057's JalreVia build the
    // notifier's command line and start IPM/PinnacleNotifier.exe beside it, whose stand-in logs the
    // command line in the temp folder. Mono's registry is a folder (MONO_REGISTRY_PATH for the
    // machine's keys, $HOME/.mono/registry for the user's), so each run has its own.
    public class TrialNotificationTests
    {
        [Theory]
        [InlineData(null, "clr")]
        [InlineData("shop-2.0_b", "shop-2.0_b")]
        [InlineData("clr\" -license=\"x", "clr")]
        public void TheWrapperStartsTheNotifierWithARegistryChannelOnlyWhenItIsPlainText(string registryChannel, string tracking)
        {
            string folder = Path.Combine(Path.GetTempPath(), "TrialNotification" + Guid.NewGuid().ToString("N"));
            string registry = Path.Combine(folder, "registry");
            string temp = Path.Combine(folder, "temp");
            Directory.CreateDirectory(Path.Combine(folder, "home"));
            Directory.CreateDirectory(temp);
            if (registryChannel != null)
            {
                string key = Path.Combine(registry, "LocalMachine", "software", "braveren", "studio 25");
                Directory.CreateDirectory(key);
                File.WriteAllText(Path.Combine(key, "values.xml"),
                    "<values><value name=\"Channel\" type=\"string\">" + registryChannel + "</value></values>");
            }
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(WrapperFile());
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
                info.EnvironmentVariables["HOME"] = Path.Combine(folder, "home");
                info.EnvironmentVariables["TMPDIR"] = temp;
                using (Process wrapper = Process.Start(info))
                {
                    // The notifier shares the wrapper's output: it ends when both have ended.
                    Task<string> output = wrapper.StandardOutput.ReadToEndAsync();
                    Assert.True(output.Wait(60000));
                    wrapper.WaitForExit();
                    Assert.Equal(0, wrapper.ExitCode);
                }

                // The licence stand-in refuses (no licence), no language is installed (English),
                // and a program with no window gives no parent window.
                string buildId = ((IPixieHandler)PixieHandler.Instance).GetBuildNumber().ToString();
                string logged = File.ReadAllText(Path.Combine(temp, "IPMNotifier.log")).Trim();
                Assert.EndsWith(@"IPM\PinnacleNotifier.exe -show -license= -language=en -apps= -tracking=" + tracking + " -buildid=" + buildId, logged);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>The wrapper in 048's output, seen from the tests' output (tests/bin/Debug).</summary>
        private static string WrapperFile()
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(TrialNotificationTests).Assembly.Location),
                "..", "..", "..", "048_PinnacleTrialNotifierWrapper", "bin", "Debug", "PinnacleTrialNotifierWrapper.exe"));
        }
    }
}
