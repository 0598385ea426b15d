/*
 * Archives a small project file into a zip and restores it through the archiver service, then
 * checks the progress reports, how an existing file is handled and what cancelling does. Each test
 * instance makes its own temporary folder holding the project file, and the constructor publishes
 * the service on PublicInterface. Dispose revokes the service and deletes the folder, so every
 * test starts from a fresh file and a published service. Progress handlers are attached inside a
 * try and removed in finally, so none stays on the service after its test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The archiver service of S_iaf_NGEBase as its registration publishes it, on a project file the test made.
    /// </summary>
    public class ArchiverServiceTests : IDisposable
    {
        readonly IArchiverService _service = ArchiverService.Instance();
        /// <summary>
        /// A GUID in N format gives the folder a name without hyphens that differs for each test
        /// instance, so test instances do not share files.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "archiver" + Guid.NewGuid().ToString("N"));
        readonly string _project;
        readonly string _archive;

        public ArchiverServiceTests()
        {
            PublicInterface.Publish<IArchiverService>(_service);
            Directory.CreateDirectory(_folder);
            _project = Path.Combine(_folder, "Trip.rtp");
            _archive = Path.Combine(_folder, "Trip.zip");
            File.WriteAllText(_project, "<project>trip</project>");
        }

        public void Dispose()
        {
            PublicInterface.Revoke<IArchiverService>(_service);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void AProjectArchivedIsRestoredIntoAnotherFolderWithProgress()
        {
            IArchiverService service = PublicInterface.Get<IArchiverService>();
            List<string> reports = new List<string>();
            // Each report is cut down to the file name and the percent, for example "Trip.rtp 0",
            // so the assertion does not depend on the temporary path.
            EventHandler<ArchiverProgressEventArgs> info = (s, e) => reports.Add(Path.GetFileName(e.FileName) + " " + e.Percent);
            service.ProgressInfo += info;
            try
            {
                Assert.True(service.ArchiveProject(_project, _archive));
                string restored = Path.Combine(_folder, "restored");
                // The restored subfolder is not created beforehand; the test expects
                // RestoreProject to produce the file inside it.
                Assert.True(service.RestoreProject(_archive, restored, null));

                Assert.Equal("<project>trip</project>", File.ReadAllText(Path.Combine(restored, "Trip.rtp")));
                // Archiving and restoring each report the one file twice, first at 0 and then at
                // 100 percent, in that order.
                Assert.Equal(new[] { "Trip.rtp 0", "Trip.rtp 100", "Trip.rtp 0", "Trip.rtp 100" }, reports);
                // An integer in place of the project path is expected to be refused with false.
                Assert.False(service.ArchiveProject(1, _archive));
            }
            finally
            {
                service.ProgressInfo -= info;
            }
        }

        [Fact]
        public void AnUnhandledOverwriteKeepsTheFileAndACancelFailsTheRun()
        {
            Assert.True(_service.ArchiveProject(_project, _archive));
            File.WriteAllText(_project, "changed");
            // The restore goes over the existing, changed project with no handler for the
            // overwrite. The run still reports success, but the file keeps "changed".
            Assert.True(_service.RestoreProject(_archive, _folder, null));
            Assert.Equal("changed", File.ReadAllText(_project));
            // Archiving again onto the zip that already exists fails, and ErrorDescription gives
            // "FileExists" as the reason.
            Assert.False(_service.ArchiveProject(_project, _archive));
            Assert.Equal("FileExists", _service.ErrorDescription);

            // Setting Cancel in a progress report stops the restore, which then returns false with
            // "Cancelled".
            EventHandler<ArchiverProgressEventArgs> cancel = (s, e) => e.Cancel = true;
            _service.ProgressInfo += cancel;
            try
            {
                Assert.False(_service.RestoreProject(_archive, _folder, null));
                Assert.Equal("Cancelled", _service.ErrorDescription);
            }
            finally
            {
                _service.ProgressInfo -= cancel;
            }
        }
    }
}
