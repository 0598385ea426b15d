using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Braveren.AppFramework;
using Braveren.Pixie;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// A class implementing Asset (Media) DB Import (and related) operations, for reuse.
    /// </summary>
    public class AssetDbImport : IAssetDbImport, Braveren.AppFramework.IPublicInterface
    {
        private IMediaManager _mediaManager;
        private IDocumentManager _manager;
        private IAssetWatcherDBAccess _dbAccess;
        private AssetDb.IAssetDbQuery _dbQuery;
        private IFileMetaDataAccess _metaDataAccess;
        private AssetDb.IAssetTypeRegistry _assetTypeRegistry;
        private string _contentPath;
        private string _resourcePath;

        private uint _audioId;
        private uint _videoId;
        private uint _pictureId;
        private uint _internalContentId;
        private uint _internalImageId;
        private IList<string> _stillVideoExtensions;
        private IList<string> _streamVideoExtensions;

        private IContentAnalysisService _analysisService;
        private IVideoSceneDetector _videoSceneDetector;

        /// <summary>
        /// A cache of conflict decisions made by the user for this session (cleared after a certain amount of idle time).
        /// </summary>
        private Dictionary<string, TimedConflictResolution> _conflictResolutions =
            new Dictionary<string, TimedConflictResolution>();

        #region Query codecid for MD Part 4
        [DllImport("MP4FileLibU.dll", CharSet = CharSet.Unicode)]
        private static extern uint Mp4VideoCodecId(string path);
        #endregion

        #region Check OpAtom for MD Part 610
        [DllImport("mxfparser.dll", CharSet = CharSet.Unicode)]
        private static extern uint isMxfOPAtom(string path);
        #endregion

        #region IAssetDbLibrary Members

        public virtual string Description
        {
            get { return "AssetDbImport"; }
        }

        private EventHandler<ImportFileStatusEventArgs> _importStatusChangedEvent;

        /// <summary>
        /// An event raised when file scan status has changed.
        /// </summary>
        public event EventHandler<ImportFileStatusEventArgs> ImportStatusChanged
        {
            add
            {
                lock (_importStatusEventLockObj)
                {
                    _importStatusChangedEvent += value;
                }
            }
            remove
            {
                lock (_importStatusEventLockObj)
                {
                    _importStatusChangedEvent -= value;
                }
            }
        }

        private object _importStatusEventLockObj = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        public AssetDbImport(IAssetWatcherDBAccess dbAccess)
        {
            _dbAccess = dbAccess;
            _mediaManager = Braveren.AppFramework.PublicInterface.Get<IMediaManager>();
            _metaDataAccess = Braveren.AppFramework.PublicInterface.Get<IFileMetaDataAccess>();
            _assetTypeRegistry = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();
            _dbQuery = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
            _manager = Braveren.AppFramework.PublicInterface.Get<IDocumentManager>();

            _audioId = _assetTypeRegistry.GetTypeIdByName("Audio");
            _videoId = _assetTypeRegistry.GetTypeIdByName("Video");
            _pictureId = _assetTypeRegistry.GetTypeIdByName("Picture");
            // The two internal types are registered by this class, while Audio, Video and Picture
            // are only looked up, so those must already exist in the registry.
            _internalContentId = _assetTypeRegistry.RegisterAssetType("InternalContent",
                Braveren.TaltaNia.AssetDb.AssetTypeOption.Filtered);
            _internalImageId = _assetTypeRegistry.RegisterAssetType("InternalImage",
                Braveren.TaltaNia.AssetDb.AssetTypeOption.Filtered);

            // If the registry value is missing, a single space is used, and no real path starts
            // with that, so nothing counts as internal content.
            _contentPath = Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Braveren\\Studio Content 25", "Main Path", " ") as String ?? " ";
            _contentPath = _contentPath.Replace("\\", "/");

            // The resource folder is taken from the calling assembly, not this one, and kept with
            // forward slashes and a trailing slash for prefix matching.
            _resourcePath = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetCallingAssembly().Location).Replace("\\", "/") + "/resource/";
        }

        /// <summary>
        /// Get the list of records matching the CRC hash of the given file.
        /// </summary>
        /// <param name="fileName">Name of the file to return matching records for.</param>
        /// <param name="recordId">Set to the first matching record ID.</param>
        /// <returns>True if metadata were successfully read and there is at least one match.</returns>
        public bool FindRecordMatchingFileCrc(string fileName, out uint recordId)
        {
            recordId = AssetDb.DbRecord.InvalidId;

            IMediaObject mediaObject = GetMediaObjectForFile(fileName, out _, out _);
            if (mediaObject == null)
            {
                return false;
            }

            // Quick CRC runs first as a cheaper filter; the full CRC is looked up only when at
            // least one quick match exists.
            if (!IsFileImportedQuickCrcCheck(mediaObject.QuickCrc))
            {
                return false;
            }

            recordId = _dbQuery.FindRecordMatchingCrc(mediaObject.Crc);
            if (recordId == AssetDb.DbRecord.InvalidId)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if a media file is imported using quick CRC.
        /// </summary>
        /// <param name="quickCrc">GUID to use as quick CRC to be checked.</param>
        /// <returns>True if the file is already in the database with the given CRC.</returns>
        public bool IsFileImportedQuickCrcCheck(System.Guid quickCrc)
        {
            List<uint> recordIds = _dbQuery.FindRecordsMatchingQuickCrc(quickCrc);
            if (recordIds.Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if a media file is imported, using the database only.
        /// </summary>
        /// <param name="fullCrc">GUID to use as full CRC to be checked.</param>
        /// <param name="checkFileExists">Not used; file existence is always checked when a record matches.</param>
        /// <returns>Result of the check</returns>
        public AssetDbImportCheckResult IsFileImportedFullCrcCheck(System.Guid fullCrc, bool checkFileExists)
        {
            AssetDbImportCheckResult result = AssetDbImportCheckResult.ImportNotRequired;

            uint recordId = _dbQuery.FindRecordMatchingCrc(fullCrc);
            if (recordId != AssetDb.DbRecord.InvalidId)
            {
                AssetDb.IDbObject dbObj = _dbQuery.GetDbObject(recordId);
                if (dbObj != null)
                {
                    result = AssetDbImportCheckResult.DatabaseRecordFound;
                    AssetDb.DbFileRecord rec = (dbObj.Record as AssetDb.DbFileRecord);
                    // A record whose file is gone still reports DatabaseRecordFound but not
                    // FileAlreadyImported.
                    if (rec != null && File.Exists(rec.FullPath))
                    {
                        result |= AssetDbImportCheckResult.FileAlreadyImported;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determine if a file has already been imported.
        /// </summary>
        /// <param name="fileName">File path.</param>
        /// <param name="checkDuplicates">If true, check for duplicates.</param>
        /// <returns>Result of the check.</returns>
        public AssetDbImportCheckResult IsFileAlreadyImported(string fileName, bool checkDuplicates)
        {
            AssetDbImportCheckResult result = AssetDbImportCheckResult.ImportNotRequired;

            // Exact (full path) match first
            if (_dbAccess.GetDbMatchCount(new AssetDb.DbFileRecordKeyPattern(fileName)) > 0)
            {
                result |= AssetDbImportCheckResult.DatabaseRecordFound;
            }

            // Exact existence match
            if (File.Exists(fileName))
            {
                result |= AssetDbImportCheckResult.FileAlreadyImported;

                // Duplicate detection - multiple files have the same CRC
                if (checkDuplicates)
                {
                    bool isLocked;
                    IMediaObject mediaObject = GetMediaObjectForFile(fileName, out _, out isLocked);
                    if (mediaObject != null)
                    {
                        // Determine if the record exists in the database
                        if (_dbAccess.GetDbMatchCount(new AssetDb.DbFileRecordKeyPattern(mediaObject.Crc)) > 0)
                        {
                            result |= AssetDbImportCheckResult.DatabaseDuplicateFound;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Determine if a file has already been imported. This version only looks at the file
        /// path, not the contents.
        /// </summary>
        public AssetDbImportCheckResult IsFileAlreadyImported(string fileName)
        {
            AssetDbImportCheckResult result = AssetDbImportCheckResult.ImportNotRequired;

            // Exact existence match
            if (File.Exists(fileName))
            {
                result |= AssetDbImportCheckResult.FileAlreadyImported;
            }

            // Exact (full path) match, will usually end up here
            if (_dbAccess.GetDbObject(new AssetDb.DbFileRecordKeyPattern(fileName)) != null)
            {
                result |= AssetDbImportCheckResult.DatabaseRecordFound;
            }

            return result;
        }

        /// <summary>
        /// Import a media file into the database. If existingOrNewDbRecord in or out parameter
        /// has database object assigned, it is expected to be a possible match to the file,
        /// and the import operation will compare the file and record, to avoid updating database
        /// if they are the same. If an record already exists, and would require an update, and
        /// the forceUpdate is set to false, then the user may get a choice dialog.
        /// </summary>
        /// <param name="fileName">File that will be added to the database.</param>
        /// <param name="forceUpdate">Forces reimport if database info is not frozen.</param>
        /// <param name="existingOrNewDbRecord">If there already is a record that matches the file to import, it is expected as in parameter, and a reference to the updated or new record as out parameter.</param>
        /// <returns>True if the operation completed (the file may have still not be updated). False if an error occured.</returns>
        public bool ImportFile(string fileName, bool forceUpdate, ref AssetDb.DbFileRecord existingOrNewDbRecord)
        {
            return ImportFile(fileName, forceUpdate, null, ref existingOrNewDbRecord);
        }

        /// <summary>
        /// Remove invalid characters from a string pulled from media details
        /// </summary>
        /// <param name="dateString">dirty date string</param>
        /// <returns>clean date string</returns>
        private string ConvertDateTimeString(string dateString)
        {
            string newDateString = string.Empty;

            Encoding ascii = new ASCIIEncoding();
            byte[] endcodedBytes = ascii.GetBytes(dateString);

            foreach (byte endcodedByte in endcodedBytes)
            {
                char intChar = (char)endcodedByte;
                // Only ASCII letters, digits, '/', '.', '-', ' ' and ':' survive; ASCII encoding turns other
                // characters into '?', which is then dropped, so "2011:05:03 10:20" is passed
                // through unchanged.
                if ((intChar >= '0' && intChar <= '9' || intChar == '/' || intChar == '.' || intChar == '-' || intChar == ' ' || intChar == ':') || 
                    (intChar >= 'a' && intChar <= 'z' || intChar >= 'A' && intChar <= 'Z'))
                {
                    newDateString += intChar.ToString();
                }
            }

            return newDateString;
        }

        /// <summary>
        /// get the date taken of an asset and return the month
        /// </summary>
        /// <param name="dateString">media details date</param>
        /// <returns>the date of the asset</returns>
        private string GetDateTaken(string dateString)
        {
            try
            {
                // Conversion uses the current culture, so the same string can give a different
                // month, or fail, on machines with other date settings.
                DateTime d = Convert.ToDateTime(ConvertDateTimeString(dateString));

                return MediaDetail.MonthConvert(d.Month);
            }
            catch (Exception)
            {
            }

            //don't error
            return "No Date Taken";
        }

        /// <summary>
        /// get the date taken of an asset and return the year
        /// </summary>
        /// <param name="dateString">media details date</param>
        /// <returns>the year or nothing</returns>
        private string GetDateTakenYear(string dateString)
        {
            try
            {
                DateTime d = Convert.ToDateTime(ConvertDateTimeString(dateString));
                return d.Year.ToString();
            }
            catch (Exception)
            {
            }

            //don't error
            return "";
        }

        /// <summary>
        /// populate the new scenario filters for audio and video media fields
        /// </summary>
        /// <param name="rec">a recordset</param>
        protected void UpdateFileDetail(ref AssetDb.DbFileRecord rec)
        {
            IMediaObject mediaObject;

            //get the media type
            mediaObject = _mediaManager.GetMediaObject(NormalizedPath(rec.FullPath), SourceCategories.Still);

            if (mediaObject != null)
            {
                // MPEG-2 and MPEG-1 names are shortened to one label each so filters group their
                // variants together.
                if (mediaObject.CodecName.Contains("MPEG-2"))
                    rec.VideoCodec = "MPEG-2";
                else if (mediaObject.CodecName.Contains("MPEG-1"))
                    rec.VideoCodec = "MPEG-1";
                else
                    rec.VideoCodec = mediaObject.CodecName;
            }
            else
                rec.VideoCodec = "No Codec";

            //album info
            rec.Album = MediaDetail.GetMediaDetail(NormalizedPath(rec.FullPath), 14);

            if (String.IsNullOrEmpty(rec.Album))
                rec.Album = "No Album";

            //artist info
            rec.Artist = MediaDetail.GetMediaDetail(NormalizedPath(rec.FullPath), 13);

            if (String.IsNullOrEmpty(rec.Artist))
                rec.Artist = "No Artist";

            //genre info
            rec.Genre = MediaDetail.GetMediaDetail(NormalizedPath(rec.FullPath), 16);

            if (String.IsNullOrEmpty(rec.Genre))
                rec.Genre = "No Genre";

            //date taken
            string mediaDetailDate = String.Empty;

            //for video assets, use the file's date
            if (rec.AssetType == _videoId)
            {
                FileInfo fileInformation = new FileInfo(rec.FullPath);
                // Video uses the file's last write time, formatted in the current culture, which
                // GetDateTaken parses back with the same culture.
                mediaDetailDate = fileInformation.LastWriteTime.ToString();
            }
            else
            {
                //all other assets
                mediaDetailDate = MediaDetail.GetMediaDetail(NormalizedPath(rec.FullPath), 12);
            }

            //no date in asset? set it default
            if (String.IsNullOrEmpty(mediaDetailDate))
            {
                rec.DateTaken = "No Date Taken";
                rec.DateTakenYear = String.Empty;
            }
            else
            {
                //convert from NT Date Time format to a string that can be decoded
                rec.DateTaken = GetDateTaken(mediaDetailDate);
                rec.DateTakenYear = GetDateTakenYear(mediaDetailDate);
            }
        }

        public bool ImportFile(string fileName, bool forceUpdate, ImportInfo importInfo, ref AssetDb.DbFileRecord existingOrNewDbRecord)
        {
            return ImportFile(fileName, forceUpdate, importInfo, false, ref existingOrNewDbRecord);
        }

        /// <summary>
        /// Import a media file into the database. If existingOrNewDbRecord in or out parameter
        /// has database object assigned, it is expected to be a possible match to the file,
        /// and the import operation will compare the file and record, to avoid updating database
        /// if they are the same. If an record already exists, and would require an update, and
        /// the forceUpdate is set to false, then the user may get a choice dialog.
        /// </summary>
        /// <param name="fileName">File that will be added to the database.</param>
        /// <param name="forceUpdate">Forces reimport if database info is not frozen.</param>
        /// <param name="importInfo">An optional reference to additional info to use when importing the record (display name, asset type, etc.). May be null.</param>
        /// <param name="bFindByCRC">True to find the existing record by CRC rather than path.</param>
        /// <param name="existingOrNewDbRecord">If there already is a record that matches the file to import, it is expected as in parameter, and a reference to the updated or new record as out parameter.</param>
        /// <returns>True if the operation completed (the file may have still not be updated). False if an error occured.</returns>
        public bool ImportFile(string fileName, bool forceUpdate, ImportInfo importInfo, bool bFindByCRC, ref AssetDb.DbFileRecord existingOrNewDbRecord)
        {
            NotifyStage(ImportFileStage.Initializing, existingOrNewDbRecord);

            // Returns false when the file is missing or its asset type no longer matches the
            // record passed in, leaving that record untouched.
            if (!ImportSanityCheck(fileName, existingOrNewDbRecord))
            {
                //if the source file has disappeared, assume db record is good
                return false;
            }

            AssetDb.DbFileRecord rec = existingOrNewDbRecord;

            if (rec == null)
            {
                AssetDb.IDbObject dbObject = _dbAccess.GetDbObject(new AssetDb.DbFileRecordKeyPattern(fileName));
                if (dbObject != null)
                {
                    rec = dbObject.Record as AssetDb.DbFileRecord;
                }
                else if (bFindByCRC)
                {
                    bool isLocked;
                    IMediaObject crcMediaObject = GetMediaObjectForFile(fileName, out _, out isLocked);
                    if (crcMediaObject != null)
                    {
                        uint recordId = _dbAccess.FindRecordMatchingCrc(crcMediaObject.Crc);
                        dbObject = _dbAccess.GetDbObject(recordId);
                        if (dbObject != null)
                        {
                            rec = dbObject.Record as AssetDb.DbFileRecord;
                        }
                    }
                }
            }

            bool fileIsModified = false;

            if (rec != null)
            {
                bool doUpdate;

                // ImportNeedUpdate may also clear FrozenDbData and IgnoreTimeMatch on rec itself,
                // so those changes hold even when this import stops early.
                if (!ImportNeedUpdate(fileName, forceUpdate, rec, out doUpdate, out fileIsModified))
                {
                    return false;
                }

                // Skips all work when neither a forced update nor a newer write time applies, and
                // hands the existing record back to the caller.
                if (!doUpdate && !fileIsModified)
                {
                    //file has not been updated, no data updates required
                    existingOrNewDbRecord = rec;
                    return true;
                }
            }

            bool isRecordNew;
            if (!ImportInitRecordFromInfo(fileName, ref rec, importInfo, out isRecordNew))
            {
                return false;
            }

            if (!UpdateRecordTimeAndSizeInfo(fileName, rec))
            {
                return false;
            }

            // The last argument is true only when the caller passed no record, even if one was
            // then found by path or CRC, so a found record is re-read from metadata only when the
            // file is modified.
            if (!UpdateRecordFromMetaData(fileName, rec, fileIsModified, existingOrNewDbRecord == null))
            {
                return false;
            }

            // Called both before and after the record is added; the second call runs after
            // UpdateRecordFromMediaObject has filled the media fields.
            UpdateRecordFromDocument(rec);

            Traceln(string.Format("Adding {0} to DB", rec.FullPath));

            // Remember whether an existing record was already frozen before this import

            bool wasFrozen = !isRecordNew && (rec.StatusFlags & DbRecordStatusFlags.FrozenDbData) != 0;

            rec.StatusFlags |= DbRecordStatusFlags.FileMetadataPending;
            rec.StatusFlags |= DbRecordStatusFlags.ImportPending;
            // The record is frozen while the import is in flight; it is cleared again further down
            // unless it was frozen beforehand.
            rec.StatusFlags |= DbRecordStatusFlags.FrozenDbData;
            //file detail
            if (rec != null)
            {
                UpdateFileDetail(ref rec);
            }

            if (isRecordNew)
            {
                NotifyStage(ImportFileStage.AddingToDatabase, rec);

                _dbAccess.AddRecord(rec);
            }

            bool isFileTypeSupported;
            IMediaObject mediaObject = UpdateRecordFromMediaObject(fileName, rec, out isFileTypeSupported);

            UpdateRecordFromDocument(rec);
            UpdateRecordDimensions(ref rec);
            // Merging applies only to fresh imports (no record passed in) that ask for it, since
            // it may swap in an older record found by quick CRC.
            if ((mediaObject != null) && (importInfo != null) && importInfo.MergeDuplicates && (existingOrNewDbRecord == null))
            {
                var mergedRecord = MergeRecordsForRenamedFile(mediaObject, rec);
                if (mergedRecord != null)
                {
                    rec = mergedRecord;
                    // The merged record carries the old file's times and size, so they are
                    // refreshed from the current file.
                    if (!UpdateRecordTimeAndSizeInfo(fileName, rec))
                    {
                        return false;
                    }
                }
            }

            // Pending metadata is cleared only when the media object was read or the file type is
            // unsupported; a supported file whose media object failed, or 8K video without the
            // licence, keeps FileMetadataPending and FrozenDbData.
            if ((mediaObject != null) || !isFileTypeSupported)
            {
                rec.StatusFlags &= ~DbRecordStatusFlags.FileMetadataPending; //clear 'pending' status flag

                if (!wasFrozen)
                {
                    rec.StatusFlags &= ~DbRecordStatusFlags.FrozenDbData;    // Only keep the frozen state if the record had it before.
                }
            }

            Traceln(string.Format("Clear 'pending' flag for {0}", rec.FullPath));
            // ImportPending is always cleared, even when metadata stays pending, so the record is
            // not left looking mid-import.
            rec.StatusFlags &= ~DbRecordStatusFlags.ImportPending;

            NotifyStage(ImportFileStage.MarkImportComplete, rec);

            // This write runs on both paths, new and existing, and persists the final flags; a new
            // record was already added above with the pending flags set.
            _dbAccess.UpdateRecord(rec);

            // Scene detection needs the record already written, so it runs after UpdateRecord and
            // costs a second write only when scenes were found.
            if ((mediaObject != null) && isFileTypeSupported)
            {
                if (UpdateRecordSceneInformation(rec))
                {
                    _dbAccess.UpdateRecord(rec);
                }
            }

            existingOrNewDbRecord = rec;

            NotifyStage(ImportFileStage.Completed, rec);

            return true;
        }

        private string NormalizedPath(string path)
        {
            // Slashes are turned into backslashes and a trailing one is dropped, so "C:/a//b/"
            // becomes "C:\a\b".
            string s0 = path.Replace('/', '\\').TrimEnd('\\');
            bool isUnc = s0.StartsWith(@"\\");

            string s1 = null;
            // Collapse "\\" farther down path into "\"
            do
            {
                if (s1 != null)
                    s0 = s1;
                // A leading "\\" of a UNC path is collapsed here and restored below.
                s1 = s0.Replace(@"\\", @"\");
            } while (s1.Length < s0.Length);
            return isUnc ? @"\" + s1 : s1;
        }

        private bool ImportSanityCheck(string fileName, AssetDb.DbFileRecord existingOrNewDbRecord)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            uint assetType;
            //compare new type with the old type
            if (existingOrNewDbRecord != null)
            {
                assetType = GetAssetTypeForFile(fileName);
                if (existingOrNewDbRecord.AssetType != assetType)
                {
                    //the file updated, but doesn't represent the same type as before
                    return false;
                }
            }
            return true;
        }

        private bool ImportNeedUpdate(string fileName, bool forceUpdate, AssetDb.DbFileRecord rec, out bool update, out bool fileIsModified)
        {
            update = forceUpdate;
            fileIsModified = false;

            // A forced update on a frozen record drops the freeze so the reimport may overwrite
            // values the user edited.
            if (forceUpdate && ((rec.StatusFlags & AssetDb.DbRecordStatusFlags.FrozenDbData) != 0))
            {
                //user forces auto-reimport, disabling freeze-on-edit
                rec.StatusFlags &= ~AssetDb.DbRecordStatusFlags.FrozenDbData;
                update = true;
            }

            if ((rec.StatusFlags & AssetDb.DbRecordStatusFlags.IgnoreTimeMatch) != 0)
            {
                //user forces file to be re-evaluated for scene detect
                rec.StatusFlags &= ~AssetDb.DbRecordStatusFlags.IgnoreTimeMatch;
                update = true;
            }

            //compare file times
            try
            {
                DateTime fileTime = File.GetLastWriteTime(fileName);
                // A strict comparison means a file whose write time is exactly the stored one
                // counts as unmodified.
                fileIsModified = fileTime > rec.ModificationTime;
            }
            catch (Exception)
            {
                // When no update was requested, the write time is the only reason to import, so
                // failing to read it ends the import.
                if (!update)
                {
                    //determined that only time matters, and could not update time info, give up
                    return false;
                }
            }

            return true;
        }

        private bool ImportInitRecordFromInfo(string fileName, ref AssetDb.DbFileRecord rec, ImportInfo importInfo, out bool newRecordCreated)
        {
            newRecordCreated = false;

            if (rec == null)
            {
                // Determine the asset type by media manager file type
                uint assetType = ((importInfo != null) ? importInfo.AssetTypeId : 0);
                if (assetType == 0)
                {
                    assetType = GetAssetTypeForFile(fileName);
                }
                if (assetType == 0)
                {
                    return false;
                }

                rec = new AssetDb.DbFileRecord(assetType, fileName);
                newRecordCreated = true;
            }
            else
            {
                // An existing record takes the new path, which is how a record found by CRC
                // follows a moved file.
                rec.FullPath = fileName;
            }

            if (importInfo != null)
            {
                if (importInfo.DisplayName != null)
                {
                    rec.DisplayName = importInfo.DisplayName;
                }
                if (importInfo.DisplayGroupName != null)
                {
                    rec.DisplayGroupName = importInfo.DisplayGroupName;
                }
                if (importInfo.GroupPath != null)
                {
                    rec.GroupPath = importInfo.GroupPath;
                }
                if (MTime.Unassigned != importInfo.ThumbnailTime)
                {
                    rec.ThumbnailTime = importInfo.ThumbnailTime;
                }
                if (importInfo.IsFactoryAsset)
                {
                    rec.StatusFlags |= AssetDb.DbRecordStatusFlags.FactoryAsset;
                }
                // Tags are appended without checking what the record already holds, so importing
                // the same record twice can repeat a tag.
                if (importInfo.Tags.Count > 0)
                {
                    foreach (var s in importInfo.Tags)
                    {
                        rec.TagList.Add(s);
                    }
                }

                var systemTagClassIds = importInfo.DefinedSystemTagClassIds;
                if (systemTagClassIds != null)
                {
                    foreach (var tagClassId in systemTagClassIds)
                    {
                        var tags = importInfo.GetSystemTags(tagClassId);
                        var recSystemTags = rec.GetSystemTagList(tagClassId);
                        foreach (var tag in tags)
                        {
                            recSystemTags.Add(tag);
                        }
                    }
                }

            }
            return true;
        }

        protected bool UpdateRecordTimeAndSizeInfo(string fileName, AssetDb.DbFileRecord rec)
        {
            try
            {
                rec.CreationTime = File.GetCreationTime(fileName);
            }
            catch (Exception)
            {
                //could not get creation time - probably file has gone away
                return false;
            }

            try
            {
                rec.ModificationTime = File.GetLastWriteTime(fileName);
            }
            catch (Exception)
            {
                //could not get modification time - probably file has gone away
                return false;
            }

            FileInfo fileInfo = new FileInfo(fileName);
            // Size is kept in whole KiB, rounded down: 1,500 bytes is stored as 1 and files under
            // 1,024 bytes as 0.
            rec.FileSize = fileInfo.Length / 1024;

            return true;
        }

        private bool UpdateRecordFromMetaData(string fileName, AssetDb.DbFileRecord rec, bool fileIsModified, bool isRecordNew)
        {
            // The & binds tighter than |, so this reads as metadata access present and (file
            // modified or record new).
            if ((_metaDataAccess != null) && fileIsModified | isRecordNew)
            {
                double rating = 0f;
                DateTime date = DateTime.MinValue;
                ConflictResolution resolution = ConflictResolution.Default;
                using (IReadOnlyFileMetaData metadata = _metaDataAccess.GetReadOnlyMetaData(fileName))
                {
                    if (metadata == null)
                    {
                        // An unreadable metadata object fails the whole import, unlike a missing
                        // date, which is ignored.
                        return false;
                    }
                    else
                    {
                        rating = metadata.Rating;
                        bool dateIsDefined;
                        date = metadata.GetDateTaken(out dateIsDefined);
                        if (dateIsDefined)
                        {
                            //note: file updated, check if acceptable
                            resolution = CheckConflictOverride(rec, "CreationTime", date, rec.CreationTime);
                        }
                        else
                        {
                            //don't care if we have no date (probably src not supporting dates)
                        }
                    }
                }

                switch (resolution)
                {
                    case ConflictResolution.AcceptExternal:
                        rec.CreationTime = date;
                        break;
                    // AcceptDb writes the database value back into the file, so file and record
                    // agree afterwards.
                    case ConflictResolution.AcceptDb:
                        {
                            using (IFileMetaData metadata = _metaDataAccess.GetWritableMetaData(fileName))
                            {
                                if (metadata != null)
                                {
                                    metadata.SetDateTaken(rec.CreationTime);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                // The rating is truncated to int before comparing, so 3.7 in the file counts as 3
                // and equals a stored rating of 3.
                resolution = CheckConflictOverride(rec, "Rating", (int)rating, rec.Rating);

                switch (resolution)
                {
                    case ConflictResolution.AcceptExternal:
                        rec.Rating = (int)rating;
                        break;
                    case ConflictResolution.AcceptDb:
                        {
                            using (IFileMetaData metadata = _metaDataAccess.GetWritableMetaData(fileName))
                            {
                                if (metadata != null)
                                {
                                    metadata.Rating = (double)rec.Rating;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        private bool UpdateRecordFromResolution(IObjectSnapshot doc, ref bool stereo)
        {
            if (doc == null)
            {
                return false;
            }
            var resolution = doc.As<IResolution>();
            if (resolution == null)
            {
                return false;
            }

            stereo = false;
            VideoSourceInfo sourceInfo;
            if (resolution.GetVideoSourceInfo(MTime.Zero, out sourceInfo))
            {
                // Only the format at time zero is checked, so stereo content that starts later is
                // not detected here.
                stereo = sourceInfo.VideoFormat.StereoscopicType != StereoscopicType.None;
            }
            return true;
        }

        private bool UpdateRecordFromDVDProject(IObjectSnapshot doc, ref bool stereo)
        {
            var dvdProject = doc.As<IDVDProject>();
            if (dvdProject == null)
            {
                return false;
            }

            stereo = false;
            for (int i = 0; i < dvdProject.BucketCount; i++)
            {
                IDVDBucket bucket = dvdProject.GetBucket((uint)i);
                if (bucket != null)
                {
                    bool bucketStereo = false;
                    if (UpdateRecordFromResolution(bucket.GetSequence(), ref bucketStereo))
                    {
                        // A DVD project counts as stereoscopic if any one of its buckets is.
                        stereo |= bucketStereo;
                    }
                }
            }
            return true;
        }

        protected void UpdateRecordDimensions(ref AssetDb.DbFileRecord rec)
        {
            IDocument doc = _manager.OpenReadOnlyDocument(rec.Guid);
            if (doc == null)
            {
                return;
            }
            IObjectSnapshot rootsnapshot = doc.GetObject(doc.RootObjectId);
            if (rootsnapshot == null)
            {
                return;
            }

            try
            {
                IResolution resolution = rootsnapshot.As<IResolution>();
                if (resolution == null)
                {
                    return;
                }

                VideoSourceInfo srcInfo;
                // Width and height are copied only when both are known; otherwise the record keeps
                // its earlier dimensions.
                if (resolution.GetVideoSourceInfo(MTime.Zero, out srcInfo) && srcInfo.VideoFormat.PixelX != null && srcInfo.VideoFormat.PixelY != null)
                {
                    rec.FilePixelX = (uint)srcInfo.VideoFormat.PixelX;
                    rec.FilePixelY = (uint)srcInfo.VideoFormat.PixelY;
                }

            }
            finally
            {
                _manager.CloseDocument(doc.DocumentId);
            }
        }

        protected void UpdateRecordFromDocument(AssetDb.DbFileRecord rec)
        {
            if (_manager == null)
            {
                return;
            }

            IDocument doc = _manager.OpenReadOnlyDocument(rec.Guid);
            if (doc == null)
            {
                return;
            }

            IObjectSnapshot rootsnapshot = doc.GetObject(doc.RootObjectId);

            bool stereo = false;

            bool succeeded = false;

            // The DVD project check is tried first; the plain resolution check runs only when the
            // root is not a DVD project.
            if (!succeeded)
            {
                succeeded = UpdateRecordFromDVDProject(rootsnapshot, ref stereo);
            }

            if (!succeeded)
            {
                succeeded = UpdateRecordFromResolution(rootsnapshot, ref stereo);
            }

            // The stereo tag is both added and removed here, so it follows the document; when
            // neither check succeeds the tag is left as it was.
            if (succeeded)
            {
                if (stereo)
                {
                    rec.GetSystemTagList(SystemTagsClass.SysCollection).Add(SystemTags.Stereoscopic);
                }
                else
                {
                    rec.GetSystemTagList(SystemTagsClass.SysCollection).Remove(SystemTags.Stereoscopic);
                }
            }

            // The document is not closed if one of the calls above throws, unlike
            // UpdateRecordDimensions, which closes it in a finally block.
            _manager.CloseDocument(doc.DocumentId);
        }

        protected IMediaObject UpdateRecordFromMediaObject(string fileName, AssetDb.DbFileRecord rec, out bool isSupportedType)
        {
            Traceln(string.Format("Getting MediaObject for {0}", rec.FullPath));
            bool isLocked;
            IMediaObject mediaObject = GetMediaObjectForFile(fileName, out isSupportedType, out isLocked);
            if (mediaObject == null)
            {
                return null;
            }

            //need to find mov audio and adjust the asset type.
            if (((int)mediaObject.Category & (int)SourceCategories.Still) == 0)
            {
                if (rec.FileExtension.ToLower() == ".mov")
                {
                    var codec = Mp4VideoCodecId(fileName);
                    if (codec != 0)
                    {
                        rec.StatusFlags |= DbRecordStatusFlags.MovIsAudio;
                    }
                }
                else if ((rec.FileExtension.ToLower() == ".mxf") && (isMxfOPAtom(fileName) != 0))
                {
                    // Audio file has changed MxfType, fixup asset type.
                    rec.AssetType = _audioId;

                }
            }

            rec.Crc = mediaObject.Crc;
            rec.Duration = mediaObject.Duration;

            IMediaMetaData metaData = mediaObject.As<IMediaMetaData>();
            if (metaData != null)
            {
                var node = metaData.GetInfo(MediaMetaDataCategory.Resolution);
                var doc = new XmlDocument();
                // LoadXml throws on an empty or malformed style string, and nothing here catches
                // it, so the import fails with an exception.
                doc.LoadXml(node);

                var resolutionNode = doc.SelectSingleNode("Resolution/Video");
                if (resolutionNode != null)
                {
                    double frameLength = GetFrameLengthFromXml(resolutionNode);
                    rec.FrameLength = new MTime(frameLength);

                    // This path only ever adds the stereo tag; removal is left to
                    // UpdateRecordFromDocument.
                    if (GetStereoscopicTypeFromXML(resolutionNode) != StereoscopicType.None)
                    {
                        rec.GetSystemTagList(SystemTagsClass.SysCollection).Add(SystemTags.Stereoscopic);
                    }

                    // Returning null here blocks 8K video without the licence check passing; the
                    // caller then keeps the record pending and skips scene detection.
                    if (_mediaManager.QueryFilename(fileName) == SourceCategories.Video && VideoIs8K(resolutionNode))
                    {
                        // We now need to check if the user is licensed for 8K
                            CPixie pixieX = new CPixie();
                            pixieX.PixieInit();
                            bool licensed = pixieX.IsStudioUltimate();
                            pixieX.PixieFree();
                        if (!licensed)
                        {
                            return null;
                        }
                    }
                }

            }
            // The lock state is written on every successful read, so a file that is no longer
            // locked loses LockPending.
            if (isLocked)
            {
                rec.StatusFlags |= DbRecordStatusFlags.LockPending;
            }
            else
            {
                rec.StatusFlags &= ~DbRecordStatusFlags.LockPending;
            }

            return mediaObject;
        }

        /// <summary>
        /// in a clever way of getting around the failures of searching for a CRC that may be slightly changed because of 
        /// metadata writing, find the original record for this item through using the quick CRC, which negates the metadata
        /// areas of the file
        /// </summary>
        /// <param name="mediaObject">the main media ffile</param>
        /// <param name="rec">the record under construction</param>
        /// <returns>the found record or null</returns>
        private AssetDb.DbFileRecord MergeRecordsForRenamedFile(IMediaObject mediaObject, AssetDb.DbFileRecord rec)
        {
            var existingRecordIds = _dbQuery.FindRecordsMatchingQuickCrc(mediaObject.QuickCrc);
            System.Guid? candidateCrc = null;
            foreach (uint recordId in existingRecordIds)
            {
                AssetDb.IDbObject dbObject = _dbAccess.GetDbObject(recordId);
                if (dbObject != null)
                {
                    AssetDb.DbFileRecord dbRecord = (dbObject.Record as AssetDb.DbFileRecord);
                    if (candidateCrc == null)
                    {
                        // The candidate is always the new file's full CRC; the null check only
                        // defers reading it until a record is actually found.
                        candidateCrc = mediaObject.Crc;
                    }
                    // The old record is reused only if its full CRC equals the new file's and its
                    // old path no longer exists on disk; a second copy that still exists is left
                    // alone.
                    if ((dbRecord != null) && (dbRecord.Crc == candidateCrc) && !File.Exists(dbRecord.FullPath))
                    {
                        // The freshly added record is removed and the old record adopts its path
                        // and flags, so a moved or renamed file keeps its history under one
                        // record.
                        _dbAccess.RemoveRecord(rec.Id);
                        dbRecord.FullPath = rec.FullPath;
                        dbRecord.StatusFlags = rec.StatusFlags;
                        return dbRecord;
                    }
                }
            }
            return null;
        }

        private double GetFrameLengthFromXml(XmlNode node)
        {
            double frameLength = 0;

            var attr = node.Attributes["Framelen"];
            if (attr != null)
            {
                // The invariant culture is used so a value like "0.04" parses the same on machines
                // that use a comma as the decimal separator; a missing or unparsable value gives
                // 0.
                double.TryParse(attr.InnerXml, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out frameLength);
            }

            return frameLength;
        }

        private StereoscopicType GetStereoscopicTypeFromXML(XmlNode node)
        {
            int stereoscopicType = 0;

            var attr = node.Attributes[SystemTags.Stereoscopic];
            if (attr != null)
            {
                int.TryParse(attr.InnerXml, NumberStyles.Integer, CultureInfo.InvariantCulture.NumberFormat, out stereoscopicType);
            }
            // Any value outside 0 to 5, or an attribute that fails to parse, falls back to
            // Monoscopic.
            switch (stereoscopicType)
            {
                case 0:
                    return StereoscopicType.None;
                case 1:
                    return StereoscopicType.TAB_100;
                case 2:
                    return StereoscopicType.SBS_100;
                case 3:
                    return StereoscopicType.Frame_Sequential;
                case 4:
                    return StereoscopicType.Anaglyph;
                case 5:
                    return StereoscopicType.MultiStream;
                default:
                    return StereoscopicType.None;
            }
        }

        private bool VideoIs8K(XmlNode node)
        {
            bool is8K = false;

            var attr = node.Attributes["PixelXSize"];
            var attr2 = node.Attributes["PixelYSize"];
            if (attr != null)
            {
                Int32 res = 0;
                if (Int32.TryParse(attr.InnerXml, out res))
                {
                    // Either side counts: a frame wider or taller than 4096 pixels, such as 7680 x
                    // 4320, is treated as 8K, while 4096 x 2160 is not.
                    is8K = res > 4096;
                }
            }
            if ((!is8K) && (attr2 != null))
            {
                Int32 res = 0;
                if (Int32.TryParse(attr2.InnerXml, out res))
                {
                    is8K = res > 4096;
                }
            }

            return is8K;
        }

        /// <summary>
        /// Update database record with video scene properties
        /// </summary>
        /// <param name="rec">Record to update</param>
        /// <returns>"True" if successful."False" otherwise</returns>
        protected bool UpdateRecordSceneInformation(AssetDb.DbFileRecord rec)
        {
            if (rec.AssetType != _videoId)
            {
                return false;
            }

            // The analysis service is looked up on first use; if it is still unavailable, the next
            // call tries again.
            if (_analysisService == null)
            {
                _analysisService = Braveren.AppFramework.PublicInterface.Get<IContentAnalysisService>();
                if (_analysisService != null)
                {
                    _videoSceneDetector = _analysisService.GetAnalyzer(ContentAnalyzerIdentifier.VideoSceneDetector) as IVideoSceneDetector;
                }
            }

            if (_videoSceneDetector == null)
            {
                return false;
            }

            _videoSceneDetector.SetContent(rec.Guid);
            _videoSceneDetector.SceneType = SceneDetectionType.Content;

            bool hasScenes = _videoSceneDetector.IsMetadataAvailable;
            if (hasScenes)
            {
                rec.StatusFlags |= DbRecordStatusFlags.HasScenes;
            }
            else
            {
                rec.StatusFlags &= ~DbRecordStatusFlags.HasScenes;
            }

            // The detector is shared by the whole instance, so its content is reset after use and
            // no stale content stays bound between calls.
            _videoSceneDetector.SetContent(System.Guid.Empty);

            return hasScenes;
        }

        private IMediaObject GetMediaObjectForFile(
            string fileName,
            out bool isFileTypeSupported,
            out bool isLocked,
            bool showUI = false)
        {
            isLocked = false;

            if (_mediaManager == null)
            {
                isFileTypeSupported = false;
                return null;
            }

            SourceCategories category = _mediaManager.QueryFilename(fileName);
            if (category == SourceCategories.None)
            {
                isFileTypeSupported = false;
                return null;
            }

            isFileTypeSupported = true;
            IMediaObject videoObj = null;
            IMediaObject audioObj = null;

            var mustQueryAudio = true;
            // When the still object is locked the audio object is not queried, so the lock result
            // is not overwritten by the audio query.
            if ((category & SourceCategories.Still) != 0)
            {
                videoObj = _mediaManager.GetMediaObject(fileName, SourceCategories.Still);
                if (videoObj != null && videoObj.IsLocked(showUI))
                {
                    isLocked = true;
                    mustQueryAudio = false;
                }
            }

            if (((category & SourceCategories.Audio) != 0) && mustQueryAudio)
            {
                audioObj = _mediaManager.GetMediaObject(fileName, SourceCategories.Audio);

                if (audioObj != null)
                {
                    // For a file with both kinds of media, the audio lock state replaces the still
                    // one, while the still object is still the one returned.
                    isLocked = audioObj.IsLocked(showUI);
                }
            }

            // The still or video object is preferred over the audio object when both exist.
            if (videoObj != null)
            {
                return videoObj;
            }
            return audioObj;
        }

        public bool IsMediaFileFeatureLocked(string fileName)
        {

            GetMediaObjectForFile(fileName, out _, out var isLocked);

            return isLocked;
        }

        public bool IsMediaFileFeatureLockedWithUI(string fileName)
        {

            GetMediaObjectForFile(fileName, out _, out var isLocked, true);

            return isLocked;
        }

        /// <summary>
        /// Update the record within the database. *Must* be a record found in the database already!
        /// </summary>
        /// <param name="record">The updated database record.</param>
        public void UpdateDbRecord(AssetDb.DbRecord record)
        {
            _dbAccess.UpdateRecord(record);
        }

        public UInt32 GetAssetTypeForFile(string fileName)
        {
            UInt32 id = _assetTypeRegistry.MatchFileName(fileName);
            if (id != 0)
            {
                return id;
            }

            // Backslashes become forward slashes so the prefix checks match _contentPath and
            // _resourcePath, which were stored in that form.
            string normPath = fileName.Replace('\\', '/');
            // Anything under the content folder is internal content whatever its media type;
            // registered name matches above still take priority.
            if (normPath.StartsWith(_contentPath, StringComparison.InvariantCultureIgnoreCase))
            {
                return _internalContentId;
            }

            SourceCategories c = _mediaManager.QueryFilename(fileName);
            if (c == SourceCategories.None)
            {
                return 0;
            }
            else if (c == SourceCategories.Audio)
            {
                return _audioId;
            }
            else if (c == SourceCategories.Video)
            {
                return _videoId;
            }
            else if (c == SourceCategories.Still)
            {
                // Stream-video stills such as GIF animations are treated as video before the
                // resource folder check, so an animated GIF under resources is still video.
                if (IsStreamVideoFile(fileName))
                {
                    //gif animations
                    return _videoId;
                }
                else if (normPath.StartsWith(_resourcePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    return _internalImageId;
                }
                else
                {
                    return _pictureId;
                }
            }
            // Mixed categories such as audio plus still match none of the exact comparisons above
            // and give 0, which means not importable.
            return 0;
        }

        /// <summary>
        /// Check if there is a conflict that needs to be resolved, by following rules:
        ///  * If a database conflict callback is not present, then don't do any more testing and assume no conflicts
        ///  * If the values do not conflict, then skip the user
        ///  * If the user already answered the same question, reuse the answer and don't ask again
        ///  * Otherwise ask the user
        /// </summary>
        /// <param name="rec">Database file record being considered.</param>
        /// <param name="propertyName">Name of the value being considered</param>
        /// <param name="externalValue">File value (external to database).</param>
        /// <param name="dbValue">Database value.</param>
        /// <returns>Single option chosen from the list, along with possibly an OR'ed request to cache the value for future entries with same value name.</returns>
        private ConflictResolution CheckConflictOverride(AssetDb.DbRecord rec, string propertyName, object externalValue, object dbValue)
        {
            if (_dbAccess.ConflictCallback == null)
            {
                // With no callback registered, file metadata always wins over database values.
                return ConflictResolution.AcceptExternal;
            }

            // Equal values are not a conflict, so AcceptExternal here changes nothing in effect
            // and never reaches the callback or the cache.
            if (externalValue.Equals(dbValue))
            {
                return ConflictResolution.AcceptExternal;
            }

            ConflictResolution resolution = ConflictResolution.Default;
            TimedConflictResolution cache = new TimedConflictResolution();

            // The cache is keyed by property name alone, so one saved answer for "Rating" applies
            // to every record in the session, not just this one.
            if (_conflictResolutions.TryGetValue(propertyName, out cache))
            {
                if (cache.ResolutionExpireTime > rec.ModificationTime)
                {
                    resolution = cache.Resolution;
                }
            }

            if (resolution == ConflictResolution.Default)
            {
                resolution = _dbAccess.ConflictCallback(this, rec, propertyName, externalValue, dbValue);

                if ((resolution & ConflictResolution.SaveResolution) == ConflictResolution.SaveResolution)
                {
                    // The cache stamps the moment of the answer, and a cached answer is reused
                    // only for records whose ModificationTime is earlier than that stamp, so a
                    // file modified after the user answered is asked about again.
                    cache.ResolutionExpireTime = DateTime.Now;
                    cache.Resolution = resolution & ~ConflictResolution.SaveResolution;
                    _conflictResolutions[propertyName] = cache;
                }
            }

            // The SaveResolution bit is only a request to cache the answer, so it is always
            // stripped before callers switch on the result.
            return resolution & ~ConflictResolution.SaveResolution;
        }

        /// <summary>
        /// Some 'still' video and images can be registered as video assets. Checks whether the file's extension
        /// is one of those 'still video' extensions.
        /// </summary>
        private bool IsStillVideoFile(string fileName)
        {
            // The list is rebuilt whenever it is empty, so a media manager that reports no
            // extensions is queried again on every call.
            if (_stillVideoExtensions == null || _stillVideoExtensions.Count == 0)
            {
                var extensions = new List<string>(_mediaManager.GetExtensions(SourceCategories.Still, FileSupportTypes.Still));
                _stillVideoExtensions = extensions.ConvertAll(s => s.ToLower());
                //gif is handled as a stream video type, so remove it from the still_video list.
                _stillVideoExtensions.Remove(@".gif");
            }
            string ext = Path.GetExtension(fileName.ToLower());
            return _stillVideoExtensions.Contains(ext);
        }

        /// <summary>
        /// Some 'still video' formats can be registered as 'Stream video' instead. Checks whether the file's extension
        /// is one of those 'Stream video' extensions.
        /// </summary>
        private bool IsStreamVideoFile(string fileName)
        {
            if (_streamVideoExtensions == null || _streamVideoExtensions.Count == 0)
            {
                var extensions = new List<string>(_mediaManager.GetExtensions(SourceCategories.Still, FileSupportTypes.Stream));
                _streamVideoExtensions = extensions.ConvertAll(s => s.ToLower());
                //gif is always treated as a stream video type.
                _streamVideoExtensions.Add(@".gif");
            }
            string ext = Path.GetExtension(fileName.ToLower());
            return _streamVideoExtensions.Contains(ext);
        }

        public bool IsSupportedMediaFile(string fileName, FolderWatcherOptions options)
        {
            // The name is lowered before matching, so registered patterns are compared against
            // lowercase names.
            fileName = fileName.ToLower();
            {
                UInt32 id = _assetTypeRegistry.MatchFileName(fileName);
                if (id != 0)
                {
                    return true;
                }
            }

            if (_mediaManager != null)
            {
                SourceCategories c = _mediaManager.QueryFilename(fileName);
                if (c == SourceCategories.None)
                {
                    return false;
                }

                // With RequireUniqueCrc set, any audio file is accepted whatever its extension.
                if (((options & FolderWatcherOptions.RequireUniqueCrc) == FolderWatcherOptions.RequireUniqueCrc) && (c == SourceCategories.Audio))
                {
                    return true;
                }

                if (((options & FolderWatcherOptions.RequireStillVideoFormat) == FolderWatcherOptions.RequireStillVideoFormat) &&
                    (c == SourceCategories.Still) && IsStillVideoFile(fileName))
                {
                    return true;
                }

                if (((options & FolderWatcherOptions.RequireStreamVideoFormat) == FolderWatcherOptions.RequireStreamVideoFormat) &&
                    ((c & SourceCategories.Still) != 0) && IsStreamVideoFile(fileName))
                {
                    return true;
                }
            }
            return false;
        }

        #region Change Notifications

        private void NotifyStage(ImportFileStage stage, AssetDb.DbFileRecord rec)
        {
            NotifyStage(stage, rec, null);
        }

        private void NotifyStage(ImportFileStage stage, AssetDb.DbFileRecord rec, object data)
        {
            EventHandler<ImportFileStatusEventArgs> changedEvent = null;

            // The handler is copied under the lock and invoked outside it, so a subscriber that
            // subscribes or unsubscribes during the callback cannot deadlock.
            lock (_importStatusEventLockObj)
            {
                changedEvent = _importStatusChangedEvent;
            }

            if (changedEvent != null)
            {
                changedEvent(this, new ImportFileStatusEventArgs(stage, rec, data));
            }
        }

        /// <summary>
        /// Debug method to print out a line if we are debugging this code
        /// </summary>
        private void Traceln(string msg)
        {
            ResDebug.wPrintf(6u, 21u, "AssetDbImport: " + msg + "\n");
        }

        #endregion
        #endregion

        /// <summary>
        /// A struct to store conflict resolutions and their expiration time, for when to ask again the user.
        /// </summary>
        private struct TimedConflictResolution
        {
            /// <summary>
            /// Time after which to question user again.
            /// </summary>
            public DateTime ResolutionExpireTime;
            /// <summary>
            /// Resolution to be applied before expire time.
            /// </summary>
            public ConflictResolution Resolution;
        }

    }
}
