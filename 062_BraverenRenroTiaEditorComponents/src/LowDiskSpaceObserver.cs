using System;
using System.IO;
using System.Threading;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// Watches the free space of the folder each media kind is imported to (the import settings'
    /// video, audio, picture and project folders) once a second, and raises the kind's event when
    /// that space falls below the limit or rises above it again. The folders are read at each
    /// check, so a changed setting is followed at the next one; a kind without a folder is never
    /// low.
    /// </summary>
    public class LowDiskSpaceObserver : ILowDiskSpaceObserver, IDisposable
    {
        /// <summary>
        /// Neither the import's callers nor its settings name a limit. The project's other check of
        /// a target drive, the export's (TargetDriveModel.NoSpaceLimit), counts a drive with less
        /// than 200 MB free as having no space left; the import takes the same limit.
        /// </summary>
        public const long DefaultLimit = 200L * 1024 * 1024;

        private const int CheckInterval = 1000;

        private readonly ImportSettings _settings;
        private readonly object _lock = new object();
        private Timer _timer;
        private bool _video;
        private bool _audio;
        private bool _photo;
        private bool _project;

        public LowDiskSpaceObserver(ImportSettings settings)
        {
            _settings = settings;
            Limit = DefaultLimit;
            _timer = new Timer(delegate { Check(); }, null, 0, CheckInterval);
        }

        public string Description
        {
            get { return "Low disk space observer"; }
        }

        /// <summary>
        /// Free bytes below which a folder's disk counts as low.
        /// </summary>
        public long Limit { get; set; }

        public event EventHandler VideoLowDiskSpaceChanged;
        public bool VideoLowDiskSpace
        {
            get { return _video; }
        }

        public event EventHandler AudioLowDiskSpaceChanged;
        public bool AudioLowDiskSpace
        {
            get { return _audio; }
        }

        public event EventHandler PhotoLowDiskSpaceChanged;
        public bool PhotoLowDiskSpace
        {
            get { return _photo; }
        }

        public event EventHandler ProjectLowDiskSpaceChanged;
        public bool ProjectLowDiskSpace
        {
            get { return _project; }
        }

        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        private void Check()
        {
            lock (_lock)
            {
                Update(ref _video, _settings.VideoFolder, VideoLowDiskSpaceChanged);
                Update(ref _audio, _settings.AudioFolder, AudioLowDiskSpaceChanged);
                Update(ref _photo, _settings.PictureFolder, PhotoLowDiskSpaceChanged);
                Update(ref _project, _settings.ProjectFolder, ProjectLowDiskSpaceChanged);
            }
        }

        /// <summary>
        /// The new state is stored before the event is raised, so a handler reads it.
        /// </summary>
        private void Update(ref bool low, string folder, EventHandler changed)
        {
            bool isLow = IsLow(folder);
            if (isLow != low)
            {
                low = isLow;
                if (changed != null)
                {
                    changed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A folder whose drive cannot be asked (a network path, a drive that is not ready) is not
        /// counted as low.
        /// </summary>
        private bool IsLow(string folder)
        {
            if (String.IsNullOrEmpty(folder))
            {
                return false;
            }
            try
            {
                return new DriveInfo(folder).AvailableFreeSpace < Limit;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
