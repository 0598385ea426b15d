using System;
using System.IO;
using Xunit;

namespace Tests.ProgramStart
{
    public class ProgramStartTests
    {
        /// <summary>The pattern that App.InitExtenders gives the ExtenderManager.</summary>
        private const string ProgramPattern = "D_*.dll,S_*.dll,X_*.dll,R_*.dll";

        /// <summary>
        /// The parts in the build that hold a registration, each with it. Grows as parts come in.
        /// </summary>
        private static readonly string[][] Parts =
        {
            new[] { "S_CommandSequence.dll", "Braveren.TaltaNia.Registration" },
            new[] { "S_ContentAnalysis.dll", "Braveren.TaltaNia.Registration" },
            new[] { "S_ULServices.dll", "CloudConnectorWrapperRegistration" },
            new[] { "R_RTStrings.dll", "RTStrings.RTStrings" },
            new[] { "X_ElromexTools.dll", "Braveren.RenroTia.ElromexTools.EditorModelManager" },
            new[] { "X_DevTools.dll", "Braveren.RenroTia.DevTools.DevToolsExtenderRegistration" },
            new[] { "S_SoundstageProviders.dll", "SoundstageProviders.SoundstageProvidersRegistration" },
        };

        [Fact]
        public void StartJoinsEveryPartOfTheProgramsFolder()
        {
            string folder = ProgramFolder();
            Assert.True(File.Exists(Path.Combine(folder, "RenroTia.exe")), folder);

            // The probe is loaded from a copy: under Mono, an assembly file loaded in two domains
            // keeps the references resolved in the first, and the probe's resolve to the folder's parts.
            string probeFolder = Path.Combine(Path.GetTempPath(), "RenroTiaProbe" + Guid.NewGuid().ToString("N"));
            string probeFile = Path.Combine(probeFolder, Path.GetFileName(typeof(PartProbe).Assembly.Location));
            Directory.CreateDirectory(probeFolder);
            File.Copy(typeof(PartProbe).Assembly.Location, probeFile);
            AppDomain domain = AppDomain.CreateDomain("RenroTia", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                PartProbe probe = (PartProbe)domain.CreateInstanceFromAndUnwrap(probeFile, typeof(PartProbe).FullName);
                string[] joined = probe.Join(ProgramPattern);

                foreach (string[] part in Parts)
                {
                    Assert.Contains(part[0] + ": ", joined[0]);
                    Assert.Contains(part[1] + ": ", joined[1]);
                }
                // Every registration of the folder's parts is run, those of the WPF parts too: it
                // starts, or the step that needs WPF (its making, too) is traced as failing.
                foreach (string registration in probe.Registrations(ProgramPattern))
                {
                    Assert.True(joined[1].Contains(registration + ": ") || joined[2].Contains("ExtenderManager: " + registration + ".")
                        || joined[2].Contains("ExtenderManager: cannot make " + registration + " "), registration);
                }
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(probeFolder, true);
            }
        }

        private static string ProgramFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ProgramStartTests).Assembly.Location));
            while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "043_RenroTia")))
            {
                dir = dir.Parent;
            }
            Assert.NotNull(dir);
            return Path.Combine(dir.FullName, "043_RenroTia", "bin", "Debug");
        }
    }
}
