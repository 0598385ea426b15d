/*
 * Stands in for the media import service. Constructing it publishes the instance as
 * IMediaImportAccess through PublicInterface, and Dispose revokes it, so any import run in between
 * reaches this object. The import drives it in a fixed order: BeginJob, then PrepareFileImport
 * followed by ImportFile for each file, then EndJob. The public lists and counters record each
 * step for the tests to assert on. The path given to PrepareFileImport is the only state
 * ImportFile reads, and ImportFile refuses a path that is not on disk. Lookups such as duplicate
 * checks, tags and previews answer as they would for an empty library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Tests.Import
{
    /// <summary>
    /// Answers IMediaImportAccess where the program's own, 046's MediaImportAccess, cannot be had
    /// under Mono: its registration merges WPF resources into the WPF application before it makes
    /// the service, and its ImportFile goes through the WPF dispatcher, so Mono compiles neither.
    /// It keeps what the import hands it (the jobs, the files prepared, those registered and the
    /// progress) and, as 046 does over the asset database's importer, fails to register a file that
    /// is not there with 046's message.
    /// </summary>
    public class ImportAccess : IMediaImportAccess, IDisposable
    {
        /// <summary>
        /// Every path handed to PrepareFileImport, in call order, whether or not it was registered
        /// afterwards.
        /// </summary>
        public readonly List<string> Prepared = new List<string>();
        /// <summary>
        /// Holds only the prepared paths whose ImportFile found the file on disk; a missing file
        /// throws before it can be added here.
        /// </summary>
        public readonly List<string> Registered = new List<string>();
        public int BegunJobs;
        public int EndedJobs;
        /// <summary>
        /// Optional hook: ReportProgress forwards each byte count to it and does nothing while it
        /// is null.
        /// </summary>
        public Action<long> Progress;
        /// <summary>
        /// Set by PrepareFileImport and read by ImportFile and CurrentImportFile, so ImportFile
        /// always checks the file prepared last. The two calls must therefore alternate for each
        /// file.
        /// </summary>
        private string _current;

        public ImportAccess()
        {
            // Publishing in the constructor makes the service live as soon as the object exists,
            // and it stays published until Dispose revokes it.
            PublicInterface.Publish<IMediaImportAccess>(this);
        }

        public void Dispose()
        {
            PublicInterface.Revoke<IMediaImportAccess>(this);
        }

        public string Description
        {
            get { return "import access"; }
        }

        public void BeginJob(MediaImportJobSummary summary)
        {
            BegunJobs++;
        }

        public void PrepareFileImport(string filePath, MediaImportFileMetaData metaData)
        {
            _current = filePath;
            Prepared.Add(filePath);
        }

        public void ReportProgress(long bytesTransferred)
        {
            if (Progress != null)
            {
                Progress(bytesTransferred);
            }
        }

        public DbFileRecord ImportFile(MediaImportFilePostMetaData postMetaData)
        {
            // If nothing was prepared, _current is null and File.Exists returns false, so this
            // throws with nothing after "file ".
            if (!File.Exists(_current))
            {
                throw new MediaImportException("DB import failed for file " + _current);
            }
            Registered.Add(_current);
            // No record is built, so callers get null for every registered file.
            return null;
        }

        public void EndJob(bool SwitchToProjectBin = false, string tagName = null, bool switchToLatestCollection = false)
        {
            // Both job kinds add one each, so EndedJobs is the total of EndJob and
            // EndScreenCaptureJob calls; the arguments are ignored here.
            EndedJobs++;
        }

        public void EndScreenCaptureJob()
        {
            EndedJobs++;
        }

        public IEnumerable<string> GetSupportedFileExtensions(AssetImportFileType fileType)
        {
            List<string> extensions = new List<string>();
            // AssetImportFileType is tested as flags, so a combined mask gathers every list it
            // covers. For example, Video | Audio gives .mp4, .mpg, .avi and .wav, while a mask
            // with none of the three gives an empty list.
            if ((fileType & AssetImportFileType.Video) != 0)
            {
                extensions.AddRange(new[] { ".mp4", ".mpg", ".avi" });
            }
            if ((fileType & AssetImportFileType.Audio) != 0)
            {
                extensions.Add(".wav");
            }
            if ((fileType & AssetImportFileType.Photo) != 0)
            {
                extensions.Add(".jpg");
            }
            return extensions;
        }

        public FileImportCheckResult IsFileAlreadyImported(string filePath, bool checkDuplicates)
        {
            // Every file counts as new, so no file is ever skipped as already imported.
            return FileImportCheckResult.NotImported;
        }

        public IEnumerable<string> AvailableTags { get { return new string[0]; } }
        public IEnumerable<string> AvailableCollections { get { return new string[0]; } }
        public string GetFriendlyNameForFileExtension(string ext) { return null; }
        /// <summary>
        /// Handlers are dropped, so the import never sees a cancel request.
        /// </summary>
        public event EventHandler<MediaImportCancelEventArgs> Cancel { add { } remove { } }
        public string CurrentImportFile { get { return _current; } }
        public string LatestImportCollectionName { get { return "Latest import"; } }
        public bool IsMediaImportedQuickCrcCheck(IMediaObject fileMediaObject) { return false; }
        public bool IsMediaImportedFullCrcCheck(IMediaObject fileMediaObject) { return false; }
        public bool IsMediaFileFeatureLocked(string fileName) { return false; }
        public FileImportCheckResult IsMediaImportedFullCrcAndFileCheck(IMediaObject fileMediaObject) { return FileImportCheckResult.NotImported; }
        public IMediaObject GetMediaObjectForFile(string filePath) { return null; }
        public IImageSource GetImageSourceForFile(string filePath) { return null; }
        public IPreviewMediaPlayerModel GetPreviewPlayerForFile(string filePath) { return null; }
        public void StartBackgroundScan(string folder) { }
        public void AddWatchFolder(string folder) { }
        public bool IsWatchFolder(string folder) { return false; }
    }
}
