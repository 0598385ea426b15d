/*
 * Describes a file upload or download job and runs the download side of it through WebRequest. A
 * FileTransferJob collects FileTransferItem entries in one of two ways: from an upload file list,
 * or, for downloads, by combining the XML transfer data with per-media-type download folders. The
 * download list is rebuilt once both the transfer data and a non-empty Generic folder exist,
 * whichever arrives first. Execute builds a FileUploadProcess or FileDownloadProcess from the
 * items; while that runs, the job's status and counters read through to the process, and
 * afterwards each item's final progress is copied back and the process dropped.
 * FileDownloadProcess keeps its counters under one lock and its cancel flag under another, so
 * other threads can poll progress or call Cancel during Execute.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Security.Cryptography;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net;
using System.Globalization;

namespace Braveren.CloudManager
{
    /// <summary>
    /// Jobs compare equal by id alone, so two objects with the same JobId count as one job for ==,
    /// Equals and hashing, whatever their items or status.
    /// </summary>
    internal class FileTransferJob: IEquatable<FileTransferJob>
    {
        /// <summary>
        /// Guid.Empty marks the NoJob sentinel; several setters below refuse changes while this is
        /// empty.
        /// </summary>
        private Guid _jobId;
        /// <summary>
        /// The constructor seeds a Generic entry with an empty string, and an empty string counts
        /// as no folder in every lookup below.
        /// </summary>
        private Dictionary<MediaType, string> _downloadPath;
        private List<FileTransferItem> _fileTransferItemList;
        /// <summary>
        /// Non-null only during Execute; while set, Status and the counters read live values from
        /// it.
        /// </summary>
        private FileTransferProcess _process;
        /// <summary>
        /// Status kept by the job itself, reported whenever no process is running.
        /// </summary>
        private FileTransferStatus _internalStatus;

        public FileTransferDirection TransferDirection { get; set; }
        public uint Priority { get; set; }
        public Guid JobId
        {
            get { return _jobId; }
            // Only an id that is already non-empty can be replaced, so a job created with
            // Guid.Empty keeps that id for good.
            set
            {
                if (_jobId != Guid.Empty)
                {
                    _jobId = value;
                }
            }
        }
        internal FileTransferStatus JobStatus
        {
            get { return _internalStatus; }
            // Same empty-id guard as JobId: for the sentinel, assignments are silently ignored and
            // it stays Inactive.
            set
            {
                if (_jobId != Guid.Empty)
                {
                    _internalStatus = value;
                }
            }
        }

        string _transferData = string.Empty;
        public string TransferData{
            get
            {
                return _transferData;
            }
            set
            {
                // Accepted only once, because the assignment moves status from Inactive to Ready;
                // later assignments are ignored unless JobStatus is set back to Inactive.
                if (_jobId != Guid.Empty && JobStatus == Braveren.CloudManager.FileTransferStatus.Inactive)
                {
                    _transferData = value;

                    // For a download job, if download path is known then parse the transfer data
                    if( TransferDirection == FileTransferDirection.Download)
                    {
                        string destination = string.Empty;
                        // Parsing waits for a non-empty Generic folder; if the folder is set
                        // afterwards, SetDownloadPath or ParseDownloadPathList runs the same
                        // parse, so the two can be set in either order.
                        if( _downloadPath.TryGetValue(MediaType.Generic, out destination) == true && string.IsNullOrEmpty( destination) == false && string.IsNullOrEmpty(_transferData) == false)
                        {
                            ParseDownloadFileList();
                        }
                    }
                    
                    // Ready is set even when the download parse was deferred or produced no items.
                    JobStatus = Braveren.CloudManager.FileTransferStatus.Ready;
                }
            }
        }
        /// <summary>
        /// Reads through to the running process so pollers see live states; once Execute finishes,
        /// the final process status has already been copied into JobStatus.
        /// </summary>
        public FileTransferStatus Status
        {
            get
            {
                if (_process == null) return JobStatus;
                return _process.Status;
            }
        }
        /// <summary>
        /// This and the counters below report zero whenever no process exists, including after
        /// Execute returns; per-file results survive in the items' Progress instead.
        /// </summary>
        public UInt64 TotalBytes
        {
            get
            {
                if (_process == null) return (UInt64)0;
                return _process.TotalBytes;
            }
        }
        public UInt64 BytesTransferred
        {
            get
            {
                if (_process == null) return (UInt64)0;
                return _process.BytesTransferred;
            }
        }
        public uint TotalFileCount 
        { 
            get 
            {
                if (_process == null) return (uint)0;
                return _process.TotalFileCount;
            } 
        }
        public uint FilesTransferred 
        { 
            get 
            {
                if (_process == null) return (uint)0;
                return _process.FilesTransferred; 
            }
        }
        public uint CurrentFileIndex 
        { 
            get 
            {
                if (_process == null) return (uint)0;
                return _process.CurrentFileIndex; 
            }
        }
        public uint TimeRemaining 
        { 
            get 
            {
                if (_process == null) return (uint)0;
                return _process.TimeRemaining; 
            }
        }

        /// <summary>
        /// The live list, not a copy; the parse methods clear and refill it in place.
        /// </summary>
        internal List<FileTransferItem> FileTransferItemList
        {
            get { return _fileTransferItemList; }
        }

        /// <summary>
        /// Sentinel for no job: its empty id makes the JobId, JobStatus and TransferData setters
        /// ignore assignments, and it equals any other job whose id is Guid.Empty.
        /// </summary>
        public static FileTransferJob NoJob = new FileTransferJob(Guid.Empty, FileTransferDirection.Upload);

        public FileTransferJob(Guid jobId, FileTransferDirection dir)
        {
            _jobId = jobId;
            TransferDirection = dir;
            Priority = 10;
            _internalStatus = FileTransferStatus.Inactive;

            _fileTransferItemList = new List<FileTransferItem>();
            _downloadPath = new Dictionary<MediaType, string>();
            // The Generic key exists after construction, though ParseDownloadPathList may remove
            // it.
            _downloadPath.Add(MediaType.Generic, string.Empty);
            _process = null;
        }

        /// <summary>
        /// Appends without validation or duplicate detection.
        /// </summary>
        public bool AddFileTransferItem(FileTransferItem item)
        {
            _fileTransferItemList.Add(item);

            return true;
        }

        public FileTransferItem GetFileTransferItem(uint itemIndex)
        {
            // Out-of-range indexes give null rather than throwing.
            if (itemIndex < _fileTransferItemList.Count) return _fileTransferItemList[(int)itemIndex];

            return null;
        }
        /// <summary>
        /// Falls back to the Generic folder when the requested type has no non-empty entry, then to
        /// an empty string; with only Generic set to C:\dl, every media type resolves to C:\dl.
        /// </summary>
        public string GetDownloadPath(MediaType mediaType)
        {
            string destination = string.Empty;
            if( _downloadPath.TryGetValue(mediaType, out destination) == false || string.IsNullOrEmpty(destination))
            {
                // Try to get default download path
                if (_downloadPath.TryGetValue(MediaType.Generic, out destination) == false || string.IsNullOrEmpty(destination))
                {
                    destination = "";
                }
            }

            return destination;
        }
        public void SetDownloadPath(MediaType mediaType, string path)
        {
            _downloadPath[mediaType] = path;     

            string destination = string.Empty;
            // A path change re-parses the download list once transfer data exists and Generic has
            // a non-empty folder, so items pick up the new destinations; setting a non-Generic
            // path alone does not trigger it.
            if (TransferDirection == FileTransferDirection.Download && _downloadPath.TryGetValue(MediaType.Generic, out destination) == true && string.IsNullOrEmpty(destination) == false && string.IsNullOrEmpty(_transferData) == false)
            {
                ParseDownloadFileList();
            }
        }

        public FileTransferProgress GetFileTransferProgress(uint itemIndex)
        {
            if (itemIndex < _fileTransferItemList.Count)
            {
                // While a process runs, a cloned snapshot comes from it; otherwise the item's own
                // Progress object is returned, so the caller then holds the live instance.
                if (_process != null) return _process.GetFileProgress(itemIndex);
                else return _fileTransferItemList[(int)itemIndex].Progress;
            }

            return null;
        }

        public bool Cancel()
        {
            FileTransferStatus status = Status;
            // Any other state returns false without side effects.
            if (status != FileTransferStatus.Pending && status != FileTransferStatus.Transferring && status != FileTransferStatus.Paused)
            {
                return false;
            }

            // The job leaves FileTransferJobManager's pending set before any running process is
            // signalled.
            FileTransferJobManager.RemovePendingJob(this);

            if(_process != null)
            {
                // This only raises a flag; the download loop notices it between chunks.
                _process.Cancel();
            }

            // While a process still runs, Status keeps reporting the process state, and when
            // Execute returns it overwrites JobStatus with the process's final status.
            JobStatus = FileTransferStatus.Cancelled;

            return true;
        }

        /// <summary>
        /// Runs synchronously on the calling thread; with no items it does nothing and returns
        /// false.
        /// </summary>
        public bool Execute()
        {
            bool retVal = false;

            if( _fileTransferItemList.Count > 0)
            {
                CloudManagerProgram.CheckTraceFile();
                
                Trace.WriteLine( null);
                Trace.WriteLine( "---------------------------------------------");
                Trace.WriteLine( string.Format( "Starting {0} process", TransferDirection.ToString()), "FileTransferJob");
                Trace.WriteLine( "---------------------------------------------");                
                Trace.WriteLine( null);

                if( TransferDirection == FileTransferDirection.Upload)
                {
                    _process = new FileUploadProcess( _fileTransferItemList, TransferData);
                }
                else if(TransferDirection == FileTransferDirection.Download)
                {
                    // The download process copies the list but keeps the same item objects, so
                    // their Progress changes are visible through the job.
                    _process = new FileDownloadProcess(_fileTransferItemList, TransferData);
                }
                // Blocks until the process finishes; meanwhile other threads read status and
                // counters from _process.
                retVal = _process.Execute();

                JobStatus = _process.Status;
                // Copies each item's final progress back, since the download process hands out
                // clones, so it stays available after the process is released.
                for (int i = 0; i < _fileTransferItemList.Count; ++i)
                {
                    _fileTransferItemList[i].Progress = _process.GetFileProgress((uint)i);
                }
                // After this the counter properties fall back to zero and Status to JobStatus.
                _process = null;
            }

            return retVal;
        }

        /// <summary>
        /// Rebuilds the item list from the File children of fileListNode, skipping any without a
        /// LocalFilePath child; returns true only if at least one item was added.
        /// </summary>
        internal bool ParseUploadFileList(XmlNode fileListNode)
        {
            bool retVal = false;

            _fileTransferItemList.Clear();

            try
            {
                XmlNodeList fileList = fileListNode.SelectNodes("File");
                foreach (XmlNode node in fileList)
                {
                    MediaType mediaType = MediaType.Generic;
                    XmlNode child = node.SelectSingleNode("LocalFilePath");
                    if (child != null)
                    {
                        string sourceFile = child.InnerText.Trim();
                        child = node.SelectSingleNode("@MediaType");
                        if( child != null)
                        {
                            // Matching ignores case; unrecognised text falls back to Generic.
                            if( Enum.TryParse( child.InnerText.Trim(), true, out mediaType) == false)
                            {
                                mediaType = MediaType.Generic;
                            }
                        }

                        FileTransferItem item = new FileTransferItem(sourceFile);
                        item.FileMediaType = mediaType;

                        // for each other node create a parameter in Parameters collection
                        foreach (XmlNode paramNode in node.ChildNodes)
                        {
                            // Size is kept both as a parameter and as Progress.TotalBytes; a
                            // non-numeric size leaves TotalBytes untouched.
                            if (string.Compare(paramNode.Name, "Size", true) == 0)
                            {
                                // The Size node additionally needs to be stored off as the file's total byte count
                                ulong size = 0;
                                if (UInt64.TryParse(paramNode.InnerText.Trim(), out size))
                                {
                                    item.Progress.TotalBytes = size;
                                }
                            }

                            // Every child element, LocalFilePath included, lands in Parameters by
                            // element name; a repeated name keeps the last value.
                            item.Parameters[paramNode.Name] = paramNode.InnerText.Trim();
                        }

                        _fileTransferItemList.Add(item);
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception discards the partial list, so the method returns false rather than
                // leaving a half-built job.
                _fileTransferItemList.Clear();
                string msg = "FileTransferJob.ParseUploadFileList exception: " + ex.ToString();
                Trace.WriteLine(msg);
            }

            retVal = _fileTransferItemList.Count > 0;

            return retVal;
        }

        /// <summary>
        /// Replaces the whole folder map with the Path children of fileListNode, then builds the
        /// download items if a Generic folder and transfer data are both present.
        /// </summary>
        internal bool ParseDownloadPathList(XmlNode fileListNode)
        {
            bool retVal = false;

            // This also removes the Generic entry seeded by the constructor, so without a Generic
            // Path element, lookups for unlisted types give an empty folder.
            _downloadPath.Clear();

            try
            {
                XmlNodeList fileList = fileListNode.SelectNodes("Path");
                foreach (XmlNode node in fileList)
                {
                    MediaType mediaType = MediaType.Generic;
                    XmlNode attrNode = node.SelectSingleNode("@MediaType");
                    if (attrNode != null)
                    {
                        if (Enum.TryParse(attrNode.InnerText.Trim(), true, out mediaType) == false)
                        {
                            mediaType = MediaType.Generic;
                        }
                    }

                    string path = node.InnerText.Trim();
                    if (string.IsNullOrEmpty(path) == false)
                    {
                        // Empty paths are skipped so they cannot blank an entry; a later Path with
                        // the same type overwrites an earlier one.
                        _downloadPath[mediaType] = path;
                    }
                }
                string genericPath;
                // True needs a non-empty Generic folder and transfer data already set; other
                // media-type folders alone don't count. It reflects the folder state, not whether
                // any files were found.
                retVal = (_downloadPath.Count > 0 && string.IsNullOrEmpty(_transferData)==false && _downloadPath.TryGetValue(MediaType.Generic, out genericPath) == true && string.IsNullOrEmpty(genericPath) == false);

                // If download path is known the parse the file list transfer data
                if( retVal)
                {
                    ParseDownloadFileList();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the file-list parse, including malformed transfer XML, end here
                // with an empty item list and a false result.
                _fileTransferItemList.Clear();
                string msg = "FileTransferJob.ParseDownloadPathList exception: " + ex.ToString();
                Trace.WriteLine(msg);
            }

            return retVal;
        }

        /// <summary>
        /// Turns FileStructure/FileList/File elements of the transfer data into download items
        /// placed in the folders chosen by GetDownloadPath; returns true when at least one item was
        /// built.
        /// </summary>
        internal bool ParseDownloadFileList()
        {
            _fileTransferItemList.Clear();

            // Load the transfer data into an XML document
            XmlDocument doc = new XmlDocument();
            // LoadXml sits before the try, so malformed or empty transfer data propagates an
            // XmlException to the caller; only ParseDownloadPathList wraps this call in its own
            // handler.
            doc.LoadXml(_transferData);

            // Get a list of file parameters nodes
            XmlElement root = doc.DocumentElement;

            try
            {
                // The XPath is relative to the document element, so the root itself may have any
                // name.
                XmlNodeList fileList = root.SelectNodes("FileStructure/FileList/File");
                foreach (XmlNode node in fileList)
                {
                    MediaType mediaType = MediaType.Generic;
                    // A File needs both URL and Name children; otherwise it is skipped without a
                    // trace.
                    XmlNode child = node.SelectSingleNode("URL");
                    if (child != null)
                    {
                        string remoteUrl = child.InnerText.Trim();

                        child = node.SelectSingleNode("Name");
                        if (child != null)
                        {
                            string fileName = child.InnerText.Trim();
                            child = node.SelectSingleNode("@MediaType");
                            if (child != null)
                            {
                                if (Enum.TryParse(child.InnerText.Trim(), true, out mediaType) == false)
                                {
                                    mediaType = MediaType.Generic;
                                }
                            }

                            // The folder falls back to Generic then to empty, in which case
                            // IsPathInsideFolder measures against the current directory.
                            string downloadFolder = GetDownloadPath(mediaType);
                            string localName = Path.Combine(downloadFolder, fileName);
                            // Path.Combine returns the second argument alone when it is rooted,
                            // and '..' segments can climb out; folder C:\dl with name ..\x.bin
                            // gives C:\x.bin, which does not start with C:\dl\ and is skipped.
                            if (IsPathInsideFolder(downloadFolder, localName) == false)
                            {
                                Trace.WriteLine(string.Format("Skipping file outside download folder: {0}", fileName), "FileTransferJob");
                                continue;
                            }
                            FileTransferItem item = new FileTransferItem(localName);
                            item.RemoteUrl = remoteUrl;
                            item.FileMediaType = mediaType;

                            // for each other node create a parameter in Parameters collection
                            foreach (XmlNode paramNode in node.ChildNodes)
                            {
                                if (string.Compare(paramNode.Name, "Size", true) == 0)
                                {
                                    // The Size node additionally needs to be stored off as the file's total byte count
                                    ulong size = 0;
                                    if (UInt64.TryParse(paramNode.InnerText.Trim(), out size))
                                    {
                                        item.Progress.TotalBytes = size;
                                    }
                                }
                                else if( string.Compare(paramNode.Name, "ID", true) == 0)
                                {
                                    // ID also sets FileId; both Size and ID still fall through
                                    // into Parameters.
                                    item.FileId = paramNode.InnerText.Trim();
                                }

                                // FileDownloadProcess later reads Size, Date and Name from these
                                // parameters.
                                item.Parameters[paramNode.Name] = paramNode.InnerText.Trim();
                            }
                            _fileTransferItemList.Add(item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _fileTransferItemList.Clear();
                string msg = "FileTransferJob.ParseDownloadFileList exception: " + ex.ToString();
                Trace.WriteLine(msg);
            }

            return (_fileTransferItemList.Count > 0);
        }

        /// <summary>
        /// Resolves both paths to absolute form and tests prefix containment with an ordinal
        /// comparison that ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops sibling folders matching: with C:\dl\ as the prefix,
            // C:\dl2\a.txt is rejected.
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

#region IEquatable<FileTransferJob> Members

        public bool Equals(FileTransferJob other)
        {
            // Null never equals a job; otherwise only the ids are compared.
            if (ReferenceEquals(other, null)) return false;

            return _jobId == other._jobId;
        }

        public override bool Equals(object obj)
        {
            // base.Equals(null) on an instance returns false.
            if (obj == null) return base.Equals(obj);

            // Comparing with any other type throws InvalidCastException instead of returning
            // false.
            if (!(obj is FileTransferJob))
                throw new InvalidCastException("The 'obj' argument is not a FileTransferJob object.");

            return Equals(obj as FileTransferJob);
        }

        public override int GetHashCode()
        {
            return _jobId.GetHashCode();
        }

        public static bool operator == (FileTransferJob job1, FileTransferJob job2)
        {
            // A null left side is handled here because calling Equals on it would throw; two nulls
            // are equal.
            if (ReferenceEquals(job1, null)) return ReferenceEquals(job2, null);

            return job1.Equals(job2);
        }

        public static bool operator != (FileTransferJob job1, FileTransferJob job2)
        {
            return !(job1 == job2);
        }
#endregion
    }

    /// <summary>
    /// Downloads every item to its LocalFilePath one at a time on the thread that calls Execute;
    /// _processLock guards counters and status while _cancelLock guards the cancel flag, so Cancel
    /// and the progress getters work from other threads during the transfer.
    /// </summary>
    internal class FileDownloadProcess: FileTransferProcess
    {
        /// <summary>
        /// Execute only starts from Pending, which the constructor sets.
        /// </summary>
        private FileTransferStatus _status;
    	private NameValueCollection _downloadParameters;
        /// <summary>
        /// Guards every counter, _status, _currentFileIndex and updates to the items' Progress.
        /// </summary>
        private object _processLock = new object();
        /// <summary>
        /// A separate lock for _cancel lets Cancel proceed without waiting behind progress updates.
        /// </summary>
        private object _cancelLock = new object();
        private bool _cancel;
		protected HttpWebRequest _httpRequest;
        protected List<FileTransferItem> _fileTransferItemList;
        /// <summary>
        /// Sum of the Size parameters that parsed; files without a valid Size add nothing.
        /// </summary>
        private UInt64 _totalBytes;
        private UInt64 _bytesTransferred;
        private uint _totalFileCount;
        /// <summary>
        /// Counts files that ended Complete or ErrorAborted; cancelled files are not counted, so
        /// reaching _totalFileCount marks the end of the run.
        /// </summary>
        private uint _filesTransferred;
        private int _currentFileIndex;
        private DateTime _startTime;
        private uint _timeRemaining;
        StringBuilder _responseText;
        /// <summary>
        /// Files that failed with a ULException, compared with _totalFileCount to choose the final
        /// status.
        /// </summary>
        uint _filesWithErrors;

        /// <summary>
        /// Each getter copies its field under _processLock so readers see values the download
        /// thread has finished writing.
        /// </summary>
        public override FileTransferStatus Status
        {
            get
            {
                FileTransferStatus retStatus;
                lock (_processLock)
                {
                    retStatus = _status;
                }

                return retStatus;
            }
        }

        public override UInt64 TotalBytes 
        { 
            get 
            {
                UInt64 bytes = 0;
                lock (_processLock)
                {
                    bytes = _totalBytes;
                }

                return bytes;
            }
        }
        public override UInt64 BytesTransferred 
        { 
            get 
            {
                UInt64 bytes = 0;
                lock (_processLock)
                {
                    bytes = _bytesTransferred;
                }

                return bytes;
            }
        }
        public override uint TotalFileCount 
        { 
            get
            {
                uint count = 0;
                lock (_processLock)
                {
                    count = _totalFileCount;
                }

                return count;
            }
        }
        public override uint FilesTransferred 
        { 
            get 
            {
                uint count = 0;
                lock (_processLock)
                {
                    count = _filesTransferred;
                }

                return count;
            }
        }
        public override uint CurrentFileIndex 
        { 
            get 
            {
                uint index = 0;
                lock (_processLock)
                {
                    index = (uint) _currentFileIndex;
                }

                return index;
            }
        }
        public override uint TimeRemaining 
        { 
            get 
            {
                uint time = 0;
                lock (_processLock)
                {
                    time = _timeRemaining;
                }

                return time;
            }
        }
                
        /// <summary>
        /// Size of each read from the response and of the file stream buffer, 10240 by default.
        /// </summary>
        public int BufferSize { get; set; }
        internal NameValueCollection DownloadParameters
        {
            get { return _downloadParameters; }
        }
        internal List<FileTransferItem> FileTransferItemList
        {
            get { return _fileTransferItemList; }
        }


        public FileDownloadProcess(IList<FileTransferItem> fileList, string transferData)
        {
            // Null or empty file lists and blank transfer data are rejected up front with
            // InvalidFileTransferRequest.
            if (fileList == null || fileList.Count == 0 || string.IsNullOrWhiteSpace(transferData)) throw new ULException((int)ULError.ErrorCode.InvalidFileTransferRequest, "Empty parameter for FileDownloadProcess");

            // On malformed XML, ParseTransferData traces the error and leaves _downloadParameters
            // empty, and construction continues.
            ParseTransferData(transferData);

            _fileTransferItemList = new List<FileTransferItem>();
            _fileTransferItemList.AddRange(fileList);

            _responseText = new StringBuilder();
            BufferSize = 10240;

            if (_fileTransferItemList != null && _fileTransferItemList.Count > 0)
            {
                _status = FileTransferStatus.Pending;
            }
        }

        public override FileTransferProgress GetFileProgress(uint fileIndex)
        {
            FileTransferProgress progress = null;
            lock (_processLock)
            {
                // The clone is taken under the lock so the caller's copy stays fixed while the
                // original keeps changing; an index past the end throws from the list indexer.
                progress = _fileTransferItemList[(int)fileIndex].Progress.Clone();
            }

            return progress;
        }

        /// <summary>
        /// DownloadFile checks this flag before each file and after each chunk read, so
        /// cancellation takes effect within one buffer.
        /// </summary>
        public override void Cancel()
        {
            lock (_cancelLock)
            {
                _cancel = true;
            }
        }

        /// <summary>
        /// The result is reassigned only for files whose DownloadFile call returns, so it reflects
        /// the most recent such file rather than the whole run; Status holds the overall outcome.
        /// </summary>
        public override bool Execute()
        {
            // A second call returns false because the status has already left Pending.
            if (_status != FileTransferStatus.Pending) return false;

            Trace.WriteLine(null);
            Trace.WriteLine("Begin Execute", "FileDownloadProcess");
            Trace.WriteLine( string.Format("Downloading {0} file(s)", _fileTransferItemList.Count), "FileDownloadProcess");
            
            bool success = false;

            lock (_processLock)
            {
                _totalBytes = 0;
                foreach (FileTransferItem item in _fileTransferItemList)
                {
                    UInt64 size;
                    // A missing Size key yields null, which TryParse rejects, so such files add
                    // nothing to the total.
                    if (UInt64.TryParse(item.Parameters["Size"], out size))
                    {
                        item.Progress.TotalBytes = size;
                        _totalBytes += size;
                    }
                }
                _bytesTransferred = 0;

                _totalFileCount = (uint)_fileTransferItemList.Count;
                _filesTransferred = 0;
                _filesWithErrors = 0;
                _timeRemaining = 0;

                _startTime = DateTime.Now;
                _status = FileTransferStatus.Transferring;

                Trace.WriteLine("Start download: " + _startTime.ToString(), "FileDownloadProcess");
            }

            // Clear cancel flag
            lock (_cancelLock)
            {
                // Resetting here discards any Cancel issued before Execute started.
                _cancel = false;
            }

            for (int i = 0; i < _fileTransferItemList.Count; ++i)
            {
                lock (_processLock)
                {
                    _currentFileIndex = i;
                }
                try
                {
                    FileTransferItem item = _fileTransferItemList[_currentFileIndex];
                    // Continue with next file
                    success = DownloadFile(item) && File.Exists( item.LocalFilePath);
                    // success is false when DownloadFile stopped on the cancel flag or the local
                    // file is missing afterwards; both go to the Cancelled branch.
                    if (success)
                    {
                        // Set the file time using the 'date' parameter
                        try
                        {
                            DateTime fileTime;
                            // Parsed with the invariant culture and adjusted to UTC; a missing or
                            // bad Date, or a failure to set the times, leaves the file's own
                            // times.
                            if (DateTime.TryParse( item.Parameters["Date"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out fileTime))
                            {
                                File.SetCreationTimeUtc( item.LocalFilePath, fileTime);
                                File.SetLastWriteTimeUtc( item.LocalFilePath, fileTime);
                            }
                        }
                        catch(Exception)
                        {
                            // just ignore the file date update error
                        }

                        lock (_processLock)
                        {
                            // DownloadFile's final UpdateStatus already bumped _filesTransferred;
                            // with 3 files and a ULException on the second, the third success
                            // finds 3 == 3 with 1 error and sets PartialCompletion.
                            if (_filesTransferred == _totalFileCount)
                            {
                                if (_filesWithErrors == 0) _status = FileTransferStatus.Complete;
                                else if (_filesWithErrors == _totalFileCount) _status = FileTransferStatus.ErrorAborted;
                                else _status = FileTransferStatus.PartialCompletion;
                            }
                        }
                    }
                    else
                    {
                        // Must have been cancelled
                        lock (_processLock)
                        {
                            // The loop continues, but each later DownloadFile returns false at
                            // once because the flag stays set, so Cancelled remains the status.
                            _status = FileTransferStatus.Cancelled;
                        }
                    }
                }
                catch (ULException ulEx)
                {
                    lock (_processLock)
                    {
                        _responseText.Length = 0;
                        _responseText.AppendLine( "Exception encountered during download");
                        _responseText.AppendLine( ulEx.Message);
                        _fileTransferItemList[_currentFileIndex].Progress.ErrorReason = _responseText.ToString();
                        _filesWithErrors++;
                    }

                    // ErrorAborted counts the file as transferred, so a failed last file still
                    // lets the final-status check below run.
                    UpdateStatus(_fileTransferItemList[_currentFileIndex].Progress, FileTransferStatus.ErrorAborted, 0);

                    lock (_processLock)
                    {
                        // No Complete case here because at least this file failed: ErrorAborted if
                        // every file failed, otherwise PartialCompletion.
                        if (_filesTransferred == _totalFileCount)
                        {
                            if (_filesWithErrors == _totalFileCount) _status = FileTransferStatus.ErrorAborted;
                            else _status = FileTransferStatus.PartialCompletion;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any non-ULException stops the whole loop and marks the run ErrorAborted,
                    // leaving the remaining files untried.
                    _status = FileTransferStatus.ErrorAborted;

                    Trace.WriteLine( "Exception during Upload execution: " + ex.Message, "FileDownloadProcess");
                    success = false;

                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// Collects each child element of the root's Download element by name; on unreadable XML it
        /// returns false, leaving the collection empty or partly filled.
        /// </summary>
        internal bool ParseTransferData(string transferData)
        {
            try
            {
                _downloadParameters = new NameValueCollection();

                // Load the transfer data into an XML document
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(transferData);

                // Get a list of Download element child nodes
                XmlElement root = doc.DocumentElement;
                XmlNodeList downloadParams = root.SelectNodes("Download/*");
                foreach (XmlNode node in downloadParams)
                {
                    _downloadParameters[node.Name] = node.InnerText.Trim();
                    Trace.WriteLine("Download Param " + node.Name + ", value: " + node.InnerText, "ParseTransferData");
                }
            }
            catch (Exception ex)
            {
                string msg = "FileDownloadProcess.ParseTransferData exception: " + ex.ToString();
                Trace.WriteLine(msg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Streams one item's RemoteUrl into LocalFilePath; returns false when cancelled, true when
        /// finished, and rethrows any failure as a FileTransferFailed ULException, which Execute
        /// counts as a file error.
        /// </summary>
        internal bool DownloadFile(FileTransferItem fileItem)
        {
            bool cancelled;
            lock (_cancelLock)
            {
                cancelled = _cancel;
            }

            if( cancelled ) return false;

            lock (_processLock)
            {
                // Per-file bytes restart at zero for this attempt; the run-wide total keeps bytes
                // from earlier files.
                fileItem.Progress.BytesTransferred = 0;
            }
            HttpWebResponse response = null;
            Stream inputFileStream = null;
            try
            {
                _httpRequest = (HttpWebRequest)WebRequest.Create(fileItem.RemoteUrl);
                response = (HttpWebResponse)_httpRequest.GetResponse();
                inputFileStream = response.GetResponseStream();
                Trace.WriteLine( string.Format("Downloading file: {0}", fileItem.LocalFilePath), "FileDownloadProcess");

                // File.Create overwrites any existing file at LocalFilePath.
                using (FileStream outputFileStream = File.Create(fileItem.LocalFilePath, BufferSize))
                {
                    // Move to the begining of the file
                    outputFileStream.Seek(0, SeekOrigin.Begin);

                    byte[] buffer = new byte[BufferSize];
                    int bytesRead;
                    // Read returns 0 only at end of stream; each chunk is at most BufferSize
                    // bytes.
                    while ((bytesRead = inputFileStream.Read(buffer, 0, BufferSize)) > 0)
                    {
                        lock (_cancelLock)
                        {
                            cancelled = _cancel;
                        }
                        // The flag is checked after a read but before writing, so the chunk just
                        // read is dropped on cancel.
                        if (cancelled)
                        {
                            break;
                        }

                        outputFileStream.Write( buffer, 0, bytesRead);
                        UpdateStatus(fileItem.Progress, FileTransferStatus.Transferring, (ulong)bytesRead);
                    }

                    outputFileStream.Close();
                }

                if (cancelled)
                {
                    // A cancelled download leaves no partial file behind.
                    File.Delete(fileItem.LocalFilePath);
                }

                inputFileStream.Close();
                response.Close();

                UpdateStatus(fileItem.Progress, cancelled ? FileTransferStatus.Cancelled : FileTransferStatus.Complete, 0);
            }
            catch (Exception ex)
            {
                // Every exception, including ones from the web request or File.Delete, becomes a
                // ULException carrying the Name parameter and the original message.
                ULError.ErrorCode errorCode = ULError.ErrorCode.FileTransferFailed;

                Trace.WriteLine(string.Format("FileDownloadProcess: Exception during file writing, file {0}, bytes written {1}", fileItem.Parameters["Name"], _bytesTransferred));
                Trace.Indent();
                Trace.WriteLine("Description: " + ex.Message);
                Trace.WriteLine(DateTime.Now.ToString());
                Trace.Unindent();

                string description = string.Format("File download failed, file: {0}, reason: {1}", fileItem.Parameters["Name"], ex.Message);
                throw new ULException((int)errorCode, description);
            }
            finally
            {
                // Also runs after the explicit closes above; on failure it is the only place the
                // stream and response get closed.
                if (inputFileStream != null) inputFileStream.Close();
                if (response != null) response.Close();
                Trace.WriteLine(string.Format("Download complete, file: {0}", fileItem.LocalFilePath), "FileDownloadProcess");
                _httpRequest = null;
            }

            return (!cancelled);
        }

        /// <summary>
        /// Adds bytes to the run-wide and per-file totals, sets the file's status and refreshes the
        /// remaining-time estimate, all under _processLock.
        /// </summary>
        internal void UpdateStatus(FileTransferProgress progress, FileTransferStatus status, ulong bytesTransferred)
        {
            lock (_processLock)
            {
                _bytesTransferred += bytesTransferred;
                progress.Status = status;
                progress.BytesTransferred += bytesTransferred;

                // Only these two end states count a file as done; Cancelled and Transferring
                // don't.
                if (status == FileTransferStatus.Complete || status == FileTransferStatus.ErrorAborted)
                {
                    ++_filesTransferred;
                }

                // The estimate is refreshed while bytes flow or files remain, and drops to zero
                // once every file has reached a counted end state.
                if( status == FileTransferStatus.Transferring || _filesTransferred < _totalFileCount)
                {
                    // Update the estimated time remaining
                    TimeSpan span = DateTime.Now - _startTime;
                    if (span.TotalSeconds > 0)
                    {
                        // Average throughput since the start: 5,000,000 bytes in 10 s is 500,000
                        // B/s, so with 20,000,000 total the remaining 15,000,000 bytes give 30 s.
                        double bytesPerSecond = _bytesTransferred / span.TotalSeconds;
                        double timeRemaining = (_totalBytes - _bytesTransferred) / bytesPerSecond;
                        _timeRemaining = (uint)timeRemaining;
                    }
                }
                else
                {
                    _timeRemaining = 0;
                }
            }
        }
    }
}
