/*
 * Runs the library's quick import command end to end against the shared asset database fixture.
 * The constructor publishes a statistics service and loads the listed extenders, and each test
 * writes the files it picks into a unique temp folder. TargetAccess, published as the import
 * service, records what the import tells it. Dispose undoes the setup and deletes the folder last.
 * The single test checks that only files of the requested asset types are registered, and that the
 * target collection and project bin reach both each file and the job's end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.Editors.ImportEditor;
using Braveren.TaltaNia.AssetDb;
using Tests.AssetDb;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// The library's quick import as far as it runs without WPF: the files are those the user
    /// would pick, each file's kind comes from the asset database's import as the program joins it
    /// (the system, the engine's base part and the watcher service through the ExtenderManager),
    /// and the media import is the tests' stand-in for 046's (see ImportAccess), which keeps what
    /// each file's registration and the job's end are told.
    /// </summary>
    [Collection("AssetDb")]
    public class QuickImportTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "quick-" + Guid.NewGuid().ToString("N"));
        private readonly IStatistics _statistics = new Statistics();
        private readonly ExtenderManager _extenders;
        /// <summary>
        /// Built as a field initializer, so it is published as IMediaImportAccess before the
        /// constructor body runs and stays published until Dispose.
        /// </summary>
        private readonly TargetAccess _access = new TargetAccess();

        /// <summary>
        /// Listing IMediaImportAccess again makes this class re-implement the interface, so calls
        /// through the interface reach the hiding ImportFile and EndJob below. Without it they
        /// would go to the base class and nothing would reach Told, EndTag or EndToProjectBin.
        /// </summary>
        private class TargetAccess : ImportAccess, IMediaImportAccess
        {
            public readonly List<MediaImportFilePostMetaData> Told = new List<MediaImportFilePostMetaData>();
            public string EndTag;
            public bool EndToProjectBin;

            public new DbFileRecord ImportFile(MediaImportFilePostMetaData postMetaData)
            {
                Told.Add(postMetaData);
                // Recording first keeps the metadata even when the base throws for a missing file.
                return base.ImportFile(postMetaData);
            }

            public new void EndJob(bool SwitchToProjectBin = false, string tagName = null, bool switchToLatestCollection = false)
            {
                EndToProjectBin = SwitchToProjectBin;
                EndTag = tagName;
                base.EndJob(SwitchToProjectBin, tagName, switchToLatestCollection);
            }
        }

        public QuickImportTests(AssetDbFixture fixture)
        {
            Directory.CreateDirectory(_folder);
            PublicInterface.Publish<IStatistics>(_statistics);
            // The extenders come from a comma-separated list of libraries and are loaded here,
            // once per test instance, before the import runs.
            _extenders = new ExtenderManager { Pattern = "S_SystemN.dll,S_iaf_NGEBase.dll,S_AssetWatcherService.dll" };
            _extenders.Initialize(true);
        }

        public void Dispose()
        {
            // Teardown runs roughly in reverse order of setup, and the folder is deleted last.
            _extenders.Shutdown();
            PublicInterface.Revoke<IStatistics>(_statistics);
            _access.Dispose();
            Directory.Delete(_folder, true);
        }

        private string Picked(string name)
        {
            string path = Path.Combine(_folder, name);
            // Writing content makes the file exist, which ImportAccess.ImportFile requires before
            // it registers a path.
            File.WriteAllText(path, "media");
            return path;
        }

        [Fact]
        public void TwoPickedFilesOfTheKindsAskedGoIntoTheProjectBinAndAPictureDoesNot()
        {
            ViewCommandList commands = new ViewCommandList();
            commands.Add(new ViewCommand { Name = "Import.Quick" });
            // The command must be registered from ImportCommands before the registry can hand back
            // ImportCommands.Quick for its name.
            CommandRegistry.AddCommands(commands, typeof(ImportCommands));
            Assert.Same(ImportCommands.Quick, CommandRegistry.GetActiveModelCommand("Import.Quick"));

            IAssetTypeRegistry types = PublicInterface.Get<IAssetTypeRegistry>();
            ImportCommandParameters parameters = new ImportCommandParameters();
            // Only Video and Audio are requested, so photo.jpg is expected to be left out of the
            // import.
            parameters.AssetTypes = new AssetTypeSet(types.GetTypeIdByName("Video"), types.GetTypeIdByName("Audio"));
            parameters.TargetCollection = "Holiday";
            parameters.SystemTagsClassType = SystemTagsClass.ProjectBin;
            string clip = Picked("clip.mp4");
            string song = Picked("song.wav");

            ImportCommands.ImportFiles(new[] { clip, Picked("photo.jpg"), song }, parameters);

            // The picture sits between the two files, yet the registered list holds exactly clip
            // then song, in pick order. Backslashes become slashes before comparing, so the check
            // holds whichever separator the registered path uses.
            Assert.Equal(new[] { clip, song }, _access.Registered.Select(p => p.Replace('\\', '/')).ToArray());
            Assert.Equal(1, _access.BegunJobs);
            Assert.Equal(1, _access.EndedJobs);
            // Every file's metadata carries the project bin class and the target collection as its
            // only collection. The job end then receives the project bin switch and the collection
            // name as its tag.
            Assert.All(_access.Told, told => Assert.Equal(SystemTagsClass.ProjectBin, told.SystemTagsClassType));
            Assert.All(_access.Told, told => Assert.Equal(new[] { "Holiday" }, told.Collections));
            Assert.True(_access.EndToProjectBin);
            Assert.Equal("Holiday", _access.EndTag);
        }
    }
}
