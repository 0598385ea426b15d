using System;
using System.IO;
using Tests.ProgramStart;
using Xunit;

namespace Tests.Library
{
    /// <summary>
    /// The library (058) takes the bar tool that the smart components (030) publish when it makes
    /// its main library in its registration's Init. Without WPF both Inits stop at their first WPF
    /// type, so what is left to see here is the ExtenderManager's order over the program's folder.
    /// </summary>
    public class LibraryBarToolTests
    {
        [Fact]
        public void TheLibrarysRegistrationRunsOnceTheBarToolCreatorIsPublished()
        {
            string root = new DirectoryInfo(Path.GetDirectoryName(typeof(LibraryBarToolTests).Assembly.Location)).Parent.Parent.Parent.FullName;
            // The probe is loaded from a copy, as in ProgramStartTests.
            string probeFolder = Path.Combine(Path.GetTempPath(), "RenroTiaLibrary" + Guid.NewGuid().ToString("N"));
            string probeFile = Path.Combine(probeFolder, Path.GetFileName(typeof(PartProbe).Assembly.Location));
            Directory.CreateDirectory(probeFolder);
            File.Copy(typeof(PartProbe).Assembly.Location, probeFile);
            AppDomain domain = AppDomain.CreateDomain("RenroTia", null, new AppDomainSetup { ApplicationBase = Path.Combine(root, "043_RenroTia", "bin", "Debug") });
            try
            {
                PartProbe probe = (PartProbe)domain.CreateInstanceFromAndUnwrap(probeFile, typeof(PartProbe).FullName);
                // The library's part is loaded first: its dependency names alone put it after 030.
                string[] joined = probe.Join("X_MediaBrowserComponents.dll,X_SmartComponents.dll");

                int smart = joined[1].IndexOf("Braveren.RenroTia.EditorComponents.Smart.SmartComponentsRegistration: ");
                Assert.True(smart >= 0 && joined[1].IndexOf("Braveren.RenroTia.EditorComponents.MediaBrowser.MediaBrowserComponentsRegistration: ") > smart, joined[1]);
                Assert.DoesNotContain("depends on ILibraryBarToolCreator", joined[2]);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(probeFolder, true);
            }
        }
    }
}
