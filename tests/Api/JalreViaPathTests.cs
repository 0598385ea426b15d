using System;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.Api
{
    // The program's own exe and the content folder, as the help tools, the control panel and the
    // library find them through the settings that the system part publishes.
    [Collection("EngineNative")]
    public class JalreViaPathTests
    {
        [Fact]
        public void TheProgramsExeAndContentFolderExpandThroughTheSettings()
        {
            string path;
            Assert.True(JalreVia.RestoreSymbolicPath(PublicInterface.Get<ISettings>(), "?{AppDir}" + JalreVia.JalreViaNGExeName + ".exe", out path));
            Assert.Equal((AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "/RenroTia.exe").Replace('/', '\\'), path);

            string content = JalreVia.GetContentDirectory();
            Assert.DoesNotContain("?{", content);
            Assert.Contains("Braveren", content);
        }
    }
}
