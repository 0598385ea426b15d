using System;
using System.Collections.Generic;
using System.IO;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The program's caches, and the record of when each file was last imported.
    /// </summary>
    public static class Caches
    {
        private static readonly Cache _thumbnailCache = new Cache();
        private static readonly Cache _audioSampleCache = new Cache();
        private static readonly Cache _waveformCache = new Cache();
        private static readonly Dictionary<string, DateTime> _importTimes = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        public static IThumbnailCache ThumbnailCache
        {
            get { return _thumbnailCache; }
        }

        public static ICache AudioSampleCache
        {
            get { return _audioSampleCache; }
        }

        public static IWaveformCache WaveformCache
        {
            get { return _waveformCache; }
        }

        /// <summary>
        /// With update false: whether the file is to be imported, that is, it changed since its
        /// last recorded import or has none. With update true: records the file's present state as
        /// imported.
        /// </summary>
        public static bool UpdateImportTimesCache(string fileName, bool update)
        {
            DateTime written = File.Exists(fileName) ? File.GetLastWriteTimeUtc(fileName) : DateTime.MinValue;
            lock (_importTimes)
            {
                if (update)
                {
                    _importTimes[fileName] = written;
                    return true;
                }
                DateTime imported;
                return !_importTimes.TryGetValue(fileName, out imported) || imported != written;
            }
        }
    }
}
