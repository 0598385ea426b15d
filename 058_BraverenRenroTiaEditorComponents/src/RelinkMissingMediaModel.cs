using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Keeps information about missing media
    /// </summary>
    class RelinkMissingMediaModel : Model
    {
        /// <summary>
        /// Queue of records still to relink. Index 0 is the current item, and every method that
        /// reads the current item reads that index.
        /// </summary>
        private List<DbRecord> _missingMediaRecords;
        /// <summary>
        /// Maps each relinked record to the path it now points to.
        /// </summary>
        private Dictionary<DbRecord, string> _relinkedMediaRecords;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelinkMissingMediaModel"/> class.
        /// </summary>
        public RelinkMissingMediaModel()
        {
            _missingMediaRecords = new List<DbRecord>();
            _relinkedMediaRecords = new Dictionary<DbRecord, string>();
        }

        /// <summary>
        /// Occurs when current missing media changed.
        /// </summary>
        public event EventHandler MissingMediaChanged;

        /// <summary>
        /// Gets the first path from <see cref="_missingMediaRecords"/>
        /// </summary>
        public string CurrentMissingMedia
        {
            get
            {
                // Returns null when the queue is empty or its head is not a DbFileRecord. Callers
                // treat null as nothing left to relink.
                if (_missingMediaRecords.Count > 0)
                {
                    var fileRecord = _missingMediaRecords[0] as DbFileRecord;
                    if (fileRecord != null)
                    {
                        return fileRecord.FullPath;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the dictionary of DBRecords that were successfully relinked.
        /// </summary>
        public IDictionary<DbRecord, string> RelinkedMediaObjects
        {
            get
            {
                return _relinkedMediaRecords;
            }
        }

        /// <summary>
        /// Adds to missing media queue.
        /// </summary>
        /// <param name="objects">Missed media objects</param>
        public void AddMissingMedia(IEnumerable<IDbObject> objects)
        {
            foreach (var obj in objects)
            {
                // Duplicates are skipped using List.Contains, which relies on DbRecord equality.
                // The event is raised once per batch, even when nothing was added.
                if (!_missingMediaRecords.Contains(obj.Record))
                {
                    _missingMediaRecords.Add(obj.Record);
                }
            }

            RiseCurrentMissingMediaChanged();
        }

        /// <summary>
        /// Clears missing media queue.
        /// </summary>
        public void ClearMissingMediaQueue()
        {
            _missingMediaRecords.Clear();
            RiseCurrentMissingMediaChanged();
        }

        /// <summary>
        /// Determines whether <paramref name="path"/> is like a missing media path.
        /// </summary>
        /// <param name="path">Path for check</param>
        /// <returns>
        /// true if <paramref name="path"/> is like a missing media path;
        /// false otherwise.
        /// </returns>
        public bool IsMissingMedia(string path)
        {
            // An empty queue never matches. Only the extension is compared, so "clip.MOV" matches
            // "other.mov".
            if (_missingMediaRecords.Count == 0)
            {
                return false;
            }

            var fileRecord = _missingMediaRecords[0] as DbFileRecord;
            return IsPathMatchToMissingMedia(path, fileRecord);
        }

        /// <summary>
        /// Replace current missing media by <paramref name="path"/>
        /// and relinks other media in directory of <paramref name="path"/>.
        /// </summary>
        /// <param name="path">Path to new relinking</param>
        /// <returns>
        /// true if <paramref name="path"/> is like a missing media path;
        /// false otherwise.
        /// </returns>
        public bool RelinkCurrentMedia(string path)
        {
            if (!IsMissingMedia(path))
            {
                return false;
            }

            // The head is removed before the folder scan so the scan does not look at it. The
            // event fires after the scan, so listeners see the final queue.
            var record = _missingMediaRecords[0];
            _missingMediaRecords.RemoveAt(0);
            // Indexer assignment overwrites any earlier path stored for the same record.
            _relinkedMediaRecords[record] = path;
            RelinkOtherMediaInCurrentFolder(path);
            RiseCurrentMissingMediaChanged();
            return true;
        }

        /// <summary>
        /// Replace current missing media by <paramref name="path"/>
        /// and relinks other media in directory of <paramref name="path"/>.
        /// </summary>
        /// <param name="record">Record for relinking</param>
        /// <param name="path">Path to new relinking</param>
        /// <returns>
        /// true if <paramref name="path"/> is like a missing media path;
        /// false otherwise.
        /// </returns>
        public bool RelinkMedia(DbRecord record, string path)
        {
            // Returns false on an empty queue, even if the record itself has not been relinked.
            if (_missingMediaRecords.Count == 0)
            {
                return false;
            }

            if (!IsPathMatchToMissingMedia(path, record as DbFileRecord))
            {
                return false;
            }

            // The record is found by Id, not by reference. If no queued record has that Id, Find
            // returns null and Remove leaves the list unchanged.
            _missingMediaRecords.Remove(_missingMediaRecords.Find(r => r.Id == record.Id));

            _relinkedMediaRecords[record] = path;

            RelinkOtherMediaInCurrentFolder(path);

            RiseCurrentMissingMediaChanged();
            return true;
        }

        /// <summary>
        /// Skips current missing media.
        /// </summary>
        public void SkipCurrentMissingMedia()
        {
            if (_missingMediaRecords.Count == 0)
            {
                return;
            }

            _missingMediaRecords.RemoveAt(0);
            RiseCurrentMissingMediaChanged();
        }

        /// <summary>
        /// Determines if the <see cref="RelinkMissingMediaModel"/> contains the specific <see cref="DbRecord"/>.
        /// </summary>
        /// <param name="record">The record</param>
        /// <returns>true if contains, false otherwise</returns>
        public bool Contains(DbRecord record)
        {
            return _missingMediaRecords.Find(r => r.Id == record.Id) != null;
        }

        /// <summary>
        /// A null record never matches. The default check compares extensions only. The full check
        /// compares whole file names, ignoring case.
        /// </summary>
        private bool IsPathMatchToMissingMedia(
                                        string path,
                                        DbFileRecord record,
                                        bool isFullCheck = false)
        {
            var result = false;

            if (record == null)
            {
                return result;
            }

            if (isFullCheck)
            {
                result = Path.GetFileName(record.FullPath).Equals(
                                    Path.GetFileName(path),
                                    StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                result = Path.GetExtension(record.FullPath).Equals(
                                    Path.GetExtension(path),
                                    StringComparison.OrdinalIgnoreCase);
            }

            return result;
        }

        /// <summary>
        /// Checks if other missing media exists in selected path and relink them
        /// </summary>
        private void RelinkOtherMediaInCurrentFolder(string currPath)
        {
            var dirName = Path.GetDirectoryName(currPath);
            // A snapshot is iterated because matches are removed from the list inside the loop,
            // and changing a List while enumerating it throws.
            foreach (var rec in _missingMediaRecords.ToArray())
            {
                // Each remaining record's file name is looked for in the chosen folder. For
                // example, choosing "D:\new\a.mp4" checks for "D:\new\b.mp4" for a queued "b.mp4".
                if (!(rec is DbFileRecord))
                {
                    continue;
                }

                var path = string.Format("{0}\\{1}", dirName, (rec as DbFileRecord).FileName);
                if (File.Exists(path) && IsPathMatchToMissingMedia(path, rec as DbFileRecord, true))
                {
                    _relinkedMediaRecords[rec] = path;
                    _missingMediaRecords.Remove(rec);
                }
            }
        }

        private void RiseCurrentMissingMediaChanged()
        {
            if (MissingMediaChanged != null)
            {
                MissingMediaChanged(this, EventArgs.Empty);
            }
        }
    }
}
