/*
 * Uploads a list of local files over HTTP, running for each file a chain of request steps
 * described by an XML transfer document. The constructor parses that XML into a set of upload
 * parameters and a list of request templates. Execute then walks the files in order. For each
 * file, ProcessFileUploadJob builds one HttpWebRequest per template and dispatches it by type to
 * the upload, metadata, verify or complete handler. Overall status, byte and file counters and
 * each item's Progress live in fields guarded by _processLock, so other threads can poll the
 * getters while Execute runs. Cancel sets a flag under _cancelLock that is checked before each
 * file, before each file chunk and after the file body.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Braveren.CloudManager
{
    internal class FileUploadProcess : FileTransferProcess
    {
        /// <summary>
        /// Guards _status, the byte and file counters, _currentFileIndex, _timeRemaining,
        /// _responseText and the items' Progress objects; Execute, UpdateStatus and the getters
        /// take it around their reads and writes.
        /// </summary>
        private object _processLock = new Object();
        /// <summary>
        /// Guards only _cancel, kept apart from _processLock so Cancel and the cancel checks do not
        /// contend with progress updates.
        /// </summary>
        private object _cancelLock = new Object();

        private FileTransferStatus _status;
        private NameValueCollection _uploadParameters;
        /// <summary>
        /// Set while applying a template's headers when one of them is Content-Length; nothing
        /// resets it, so once set it stays on for later requests and later files of this object.
        /// </summary>
        private bool _addContentLengthHeader;
        /// <summary>
        /// Execute clears this at the start of a run, so a Cancel made before Execute is called has
        /// no effect on that run.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// The request for the current step: ProcessFileUploadJob creates it, then the step method
        /// and GetResponse use it, and each step method sets it back to null when done.
        /// </summary>
        protected HttpWebRequest _httpRequest;
        protected List<FileTransferItem> _fileTransferItemList;
        /// <summary>
        /// Request templates shared by every file; ProcessFileUploadJob rewrites their per-file
        /// fields (file name, type, id, parameters) before each use.
        /// </summary>
        protected List<ULHTTPRequest> _httpRequestList;

        /// <summary>
        /// Denominator of the time estimate; Execute fills it once per run from the Upload
        /// templates and the file sizes.
        /// </summary>
        private ulong _totalBytes;
        /// <summary>
        /// Running total across all files of every byte written: form data, file headers, file
        /// contents and trailers.
        /// </summary>
        private ulong _bytesTransferred;
        private uint _totalFileCount;
        private uint _filesTransferred;
        /// <summary>
        /// Index into _fileTransferItemList of the file Execute is working on; UploadFile reads the
        /// item to stream through this index.
        /// </summary>
        private int _currentFileIndex;
        private DateTime _startTime;
        /// <summary>
        /// Estimated seconds left, recomputed by UpdateStatus after each progress change.
        /// </summary>
        private uint _timeRemaining;
        /// <summary>
        /// Message of the last request failure that produced no HTTP response;
        /// ProcessCompletionResponse copies it into the file's ErrorReason when no response was
        /// parsed.
        /// </summary>
        private StringBuilder _responseText;
        /// <summary>
        /// Failed files, used by Execute to choose between Complete, PartialCompletion and
        /// ErrorAborted once every file is counted.
        /// </summary>
        private uint _filesWithErrors;
        #region FileTransferProcess
        /// <summary>
        /// Each getter copies its field under _processLock and returns the copy, so a polling
        /// thread sees a value consistent with the writer's last locked update.
        /// </summary>
        public override FileTransferStatus Status 
        { 
            get
            {
                FileTransferStatus status;
                lock (_processLock)
                {
                    status = _status;
                }
                return status;
            }
        }

        /// <summary>
        /// Reading the 64-bit counters under the lock also keeps a reader on a 32-bit process from
        /// seeing half of a concurrent write.
        /// </summary>
        public override ulong TotalBytes  
        { 
            get
            {
                ulong totalBytes = 0;
                lock (_processLock)
                {
                    totalBytes = _totalBytes;
                }
                return totalBytes;
            }
        }
        public override ulong BytesTransferred
        { 
            get
            {
                ulong bytes = 0;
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
                uint transferred = 0;
                lock (_processLock)
                {
                    transferred = _filesTransferred;
                }
                return transferred;
            }
        }
        public override uint CurrentFileIndex
        {
            get
            {
                uint index = 0;
                lock (_processLock)
                {
                    // The index is never negative here (it starts at 0 and Execute only assigns
                    // loop indices), so the cast keeps its value.
                    index = (uint)_currentFileIndex;
                }
                return index;
            }
        }
        public override uint TimeRemaining 
        {
            get
            {
                uint timeRemaining = 0;
                lock (_processLock)
                {
                    timeRemaining = _timeRemaining;
                }
                return timeRemaining;
            }
        }
        /// <summary>
        /// Chunk size for WriteFile. It must be positive: 0 gives an empty buffer whose first Read
        /// returns 0, so no file bytes would be written.
        /// </summary>
        public int BufferSize { get; set; }
        #endregion
        /// <summary>
        /// These accessors hand out the live collections rather than copies, so changes made
        /// through them affect this process.
        /// </summary>
        internal NameValueCollection UploadParameters { get { return _uploadParameters; } }
        internal List<FileTransferItem> FileTransferItemList { get { return _fileTransferItemList; } }
        internal List<ULHTTPRequest> HttpRequestList { get { return _httpRequestList; } }

        /// <summary>
        /// Static and shared by all instances; ProcessUploadData puts it wherever a template says
        /// UL_TOKEN_BOUNDARY_STRING, so every part of every template gets the same value.
        /// </summary>
        static internal string BoundaryString = "as412----f68b178fd699633eb7c6";

        /// <summary>
        /// Copies the files, parses the transfer XML and sets the status to Pending only when
        /// parsing produced a usable first request.
        /// </summary>
        public FileUploadProcess(IList<FileTransferItem> fileList, string transferData)
        {
            // An empty file list or blank transfer data fails at once with
            // InvalidFileTransferRequest, before any parsing.
            if (fileList == null || fileList.Count == 0 || string.IsNullOrWhiteSpace(transferData))
            {
                throw new ULException((int)ULError.ErrorCode.InvalidFileTransferRequest,
                    "Invalid parameter for FileUploadProcess");
            }

            // The items are copied into a new list, so later adds or removes on the caller's list
            // do not change this upload; the items themselves are shared.
            _fileTransferItemList = new List<FileTransferItem>();
            _fileTransferItemList.AddRange(fileList);
            _httpRequestList = new List<ULHTTPRequest>();

            // The bool result is not read here. A parse failure leaves whatever requests were
            // added before it, and the check below decides whether the upload can run.
            this.ParseTransferData(transferData);

            _responseText = new StringBuilder();
            // 10,240-byte chunks by default; callers may change BufferSize before Execute.
            this.BufferSize = 10240;

            // Without at least one request whose first entry is valid, the status is not set to
            // Pending and Execute refuses to run.
            if (_httpRequestList.Count > 0 && _httpRequestList[0].IsValid)
            {
                _status = FileTransferStatus.Pending;
            }
        }

        #region FileTransferProcess
        /// <summary>
        /// Only raises the flag; the running upload stops at its next check, and Execute records
        /// the run as Cancelled.
        /// </summary>
        public override void Cancel()
        {
            lock (_cancelLock)
            {
                _cancel = true;
            }
        }

        public override Boolean Execute()
        {
            // Only a Pending process runs, and Execute itself moves the status to Transferring, so
            // a second call on the same object returns false.
            if (_status != FileTransferStatus.Pending)
            {
                return false;
            }

            Trace.WriteLine("");
            Trace.WriteLine("Begin Execute", "FileUploadProcess");
            Trace.WriteLine(string.Format("Uploading {0} file(s)", _fileTransferItemList.Count),
                "FileUploadProcess");

            bool success = true;

            // All totals are reset together under the lock, so a poller never sees a mix of old
            // and new counters.
            lock (_processLock)
            {
                _totalBytes = 0;
                foreach (FileTransferItem fileTransferItem in _fileTransferItemList)
                {
                    foreach (ULHTTPRequest httpRequest in _httpRequestList)
                    {
                        // Every Upload template adds its ContentLength plus the file length; for
                        // example, a template ContentLength of 300 and a 10,000-byte file give
                        // 10,300 for that file.
                        if (httpRequest.Type == "Upload")
                        {
                            httpRequest.FileName = fileTransferItem.FileName;
                            httpRequest.VideoFileType = fileTransferItem.FileType;
                            // A blank path or a file that is gone counts no file bytes here;
                            // the per-file steps below report it.
                            long fileLength = File.Exists(fileTransferItem.LocalFilePath) ? new FileInfo(fileTransferItem.LocalFilePath).Length : 0;
                            fileTransferItem.Progress.TotalBytes = 
                                (ulong)httpRequest.ContentLength + (ulong)fileLength;
                            _totalBytes += fileTransferItem.Progress.TotalBytes;
                        }
                    }
                }

                // Counters start at zero for every run, which is what makes _filesTransferred ==
                // _totalFileCount mean every file has been counted.
                _bytesTransferred = 0;
                _totalFileCount = (uint)_fileTransferItemList.Count;
                _filesTransferred = 0;
                _filesWithErrors = 0;
                _timeRemaining = 0;

                // Start of the elapsed-time measurement behind the transfer rate in UpdateStatus.
                _startTime = System.DateTime.Now;
                _status = FileTransferStatus.Transferring;

                Trace.WriteLine("Start upload: " + _startTime.ToString(), "FileUploadProcess");
            }

            lock (_cancelLock)
            {
                // Clearing here discards any earlier Cancel, so only a Cancel made during this run
                // stops it.
                _cancel = false;
            }

            try
            {
                for (int jx = 0; jx < _fileTransferItemList.Count; jx++)
                {
                    lock (_processLock)
                    {
                        // Published under the lock because CurrentFileIndex is read from other
                        // threads and UploadFile reads the item through this index.
                        _currentFileIndex = jx;
                    }
                    try
                    {
                        FileTransferItem fileTransferItem = _fileTransferItemList[_currentFileIndex];
                        // The job returns false when the run was cancelled (or the path is blank),
                        // and true otherwise.
                        success = ProcessFileUploadJob(fileTransferItem);
                    }
                    catch (ULException)
                    {
                        // A step that threw counts the file as an error; success keeps its
                        // previous value (true before the first file), so the status block below
                        // still runs.
                        lock (_processLock)
                        {
                            _filesWithErrors++;
                        }
                    }
                    if (success == true)
                    {
                        lock (_processLock)
                        {
                            // The final status is chosen only once UpdateStatus has counted every
                            // file as Complete or ErrorAborted. For example, 3 files with 1 error
                            // give PartialCompletion, and 3 errors give ErrorAborted.
                            if (_filesTransferred == _totalFileCount)
                            {
                                if (_filesWithErrors == 0)
                                {
                                    _status = FileTransferStatus.Complete;
                                }
                                else if (_filesWithErrors == _totalFileCount)
                                {
                                    _status = FileTransferStatus.ErrorAborted;
                                }
                                else
                                {
                                    _status = FileTransferStatus.PartialCompletion;
                                }

                            }
                        }
                    }
                    else
                    {
                        lock (_processLock)
                        {
                            // Because _cancel stays set, each remaining file also returns false at
                            // its first check, so the status stays Cancelled to the end of the
                            // loop.
                            _status = FileTransferStatus.Cancelled;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception other than ULException ends the whole run here, and the files
                // after the current one are not attempted.
                _status = FileTransferStatus.ErrorAborted;
                Trace.WriteLine("Exception during Upload execution: " + ex.Message,
                    "FileUploadProcess");
            }

            Trace.WriteLine("Exiting FileUploadProcess.Execute");
            // True for Complete, PartialCompletion, Cancelled, or a status still Transferring;
            // false only for ErrorAborted.
            return _status != FileTransferStatus.ErrorAborted;
        }

        /// <summary>
        /// Returns a clone taken under the lock, so the caller gets a snapshot that later progress
        /// updates do not change.
        /// </summary>
        public override FileTransferProgress GetFileProgress(uint fileIndex)
        {
            FileTransferProgress fileProgress = null;
            lock(_processLock)
            {
                // An index past the list's end makes the List indexer throw
                // ArgumentOutOfRangeException.
                fileProgress = _fileTransferItemList[(int)fileIndex].Progress.Clone();
            }
            return fileProgress;
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Fills _uploadParameters and _httpRequestList from the XML. It returns false on any
        /// exception, including a missing required element, leaving the requests added before the
        /// failure.
        /// </summary>
        internal bool ParseTransferData(string transferData)
        {
            try
            {
                // Clearing first makes a second parse replace the earlier requests instead of
                // appending to them.
                _httpRequestList.Clear();
                _uploadParameters = new NameValueCollection();

                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(transferData);
                XmlElement rootNode = xmlDocument.DocumentElement;

                // Parameters are read before any request, because ProcessUploadData substitutes
                // them into every URL, header and body that follows.
                XmlNodeList xmlNodeList = rootNode.SelectNodes("Upload/*");
                foreach (XmlNode uploadParamNode in xmlNodeList)
                {
                    _uploadParameters[uploadParamNode.Name] = uploadParamNode.InnerText.Trim();
                    // The AuthenticationToken value is masked in the trace; every other parameter
                    // is traced as given.
                    string traceValue = string.Compare(uploadParamNode.Name, "AuthenticationToken", true) == 0
                        ? "********" : uploadParamNode.InnerText;
                    Trace.WriteLine("Upload Param " + uploadParamNode.Name + ", value: " + traceValue,
                        "ParseTransferData");
                }

                // With HTTPRequestList="true" (any letter case) the document lists several steps;
                // otherwise it describes a single upload.
                XmlNode xmlNode = rootNode.SelectSingleNode("UploadData/@HTTPRequestList");
                bool processHTTPRequestList = ((xmlNode != null) && string.Compare(xmlNode.InnerText, "true", true) == 0);

                if (processHTTPRequestList)
                {
                    // Steps are kept in document order, which is the order ProcessFileUploadJob
                    // runs them in for each file.
                    xmlNodeList = rootNode.SelectNodes("UploadData/HTTPRequestList/HTTPRequest");
                    int reqSeqNum = 0;
                    foreach (XmlNode httpRequestNode in xmlNodeList)
                    {
                        XmlNode typeNode = httpRequestNode.SelectSingleNode("@Type");
                        XmlNode methodNode = httpRequestNode.SelectSingleNode("@Method");
                        // A step missing either its Type or its Method attribute is skipped
                        // silently.
                        if (typeNode != null && methodNode != null)
                        {
                            ULHTTPRequest httpRequest = new ULHTTPRequest(typeNode.InnerText, methodNode.InnerText);
                            Trace.WriteLine(string.Format("Processing HTTP Request, sequence # {0}, method: {1}",
                                reqSeqNum++.ToString(), httpRequest.Method), "ParseTransferData");

                            // Every request shares the same parameters collection object.
                            httpRequest.UploadParameters = UploadParameters;

                            // A missing URL element makes InnerText throw a
                            // NullReferenceException, which ends parsing through the catch below.
                            xmlNode = httpRequestNode.SelectSingleNode("URL");
                            string urlStr = ProcessUploadData(xmlNode.InnerText);
                            httpRequest.Url = urlStr;

                            Trace.WriteLine("URL: " + urlStr, "ParseTransferData");

                            // Headers are optional; without them Headers is not assigned here. A
                            // repeated header name keeps the last value, because the indexer
                            // replaces it.
                            XmlNodeList httpHeadersNodes = httpRequestNode.SelectNodes("HTTPHeaders/Header");
                            if (httpHeadersNodes.Count > 0)
                            {
                                NameValueCollection headerList = new NameValueCollection();
                                foreach (XmlNode headerNode in httpHeadersNodes)
                                {
                                    string name = headerNode.SelectSingleNode("Name").InnerText;
                                    string value = ProcessUploadData(headerNode.SelectSingleNode("Value").InnerText);
                                    headerList[name] = value;
                                    Trace.WriteLine("HTTP Header " + name + ", value: " + value,
                                        "ParseTransferData");
                                }
                                httpRequest.Headers = headerList;
                            }

                            // FormData, FileHeader and FileTrailer are optional; a missing element
                            // becomes an empty string, which ProcessUploadData returns unchanged.
                            xmlNode = httpRequestNode.SelectSingleNode("FormData");
                            string xmlStr = (xmlNode != null) ? xmlNode.InnerText : string.Empty;
                            httpRequest.BodyData = ProcessUploadData(xmlStr);

                            xmlNode = httpRequestNode.SelectSingleNode("FileHeader");
                            xmlStr = (xmlNode != null) ? xmlNode.InnerText : string.Empty;
                            httpRequest.UploadFileHeader = ProcessUploadData(xmlStr);

                            xmlNode = httpRequestNode.SelectSingleNode("FileTrailer");
                            xmlStr = (xmlNode != null) ? xmlNode.InnerText : string.Empty;
                            httpRequest.UploadFileTrailer = ProcessUploadData(xmlStr);

                            _httpRequestList.Add(httpRequest);
                        }
                    }
                }
                else
                {
                    // Single-step form: one Upload request sent with POST, built from the
                    // UploadURL, UploadHTTPHeaders, UploadFormData, UploadFileHeader and
                    // UploadFileTrailer elements.
                    ULHTTPRequest httpRequest = new ULHTTPRequest("Upload", "POST");

                    // UploadURL is required; without it InnerText throws and parsing returns
                    // false.
                    xmlNode = rootNode.SelectSingleNode("UploadData/UploadURL");
                    
                    httpRequest.Url = ProcessUploadData(xmlNode.InnerText);

                    NameValueCollection httpHeadersCollection = new NameValueCollection();
                    xmlNodeList = rootNode.SelectNodes("UploadData/UploadHTTPHeaders/Header");
                    foreach (XmlNode httpHeaderNode in xmlNodeList)
                    {
                        string name = httpHeaderNode.SelectSingleNode("Name").InnerText;
                        string value = ProcessUploadData(httpHeaderNode.SelectSingleNode("Value").InnerText);
                        httpHeadersCollection[name] = value;
                        Trace.WriteLine("HTTP Header " + name + ", value: " + value,
                            "ParseTransferData");
                    }
                    httpRequest.Headers = httpHeadersCollection;

                    xmlNode = rootNode.SelectSingleNode("UploadData/UploadFormData");
                    string xmlStr = (xmlNode != null) ? xmlNode.InnerText : string.Empty;
                    httpRequest.BodyData = ProcessUploadData(xmlStr);

                    xmlNode = rootNode.SelectSingleNode("UploadData/UploadFileHeader");
                    xmlStr = (xmlNode != null) ? xmlNode.InnerText : string.Empty;
                    httpRequest.UploadFileHeader = ProcessUploadData(xmlStr);

                    xmlNode = rootNode.SelectSingleNode("UploadData/UploadFileTrailer");
                    xmlStr = (xmlNode != null) ? xmlNode.InnerText : string.Empty;
                    httpRequest.UploadFileTrailer = ProcessUploadData(xmlStr);

                    _httpRequestList.Add(httpRequest);
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to the trace, and the caller only sees false.
                string traceStr = "ParseTransferData exception: " + ex.ToString();
                Trace.WriteLine(traceStr);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Turns template text into sendable text. For example, "a\n    b\\r\\nUL_TOKEN_USER" with
        /// UserID "u1" becomes "ab", a newline, then "u1".
        /// </summary>
        internal string ProcessUploadData(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                string processText;
                processText = text.Trim();

                // Removes each newline together with the whitespace that follows it, so
                // indentation in the XML does not reach the wire.
                string regExStr = "\\n\\s+";
                Regex regEx = new Regex(regExStr);
                processText = regEx.Replace(processText, "");
                // The literal four-character sequence backslash-r backslash-n in the XML becomes a
                // real line break, the only way the template writes one once the regex has removed
                // raw newlines.
                processText = processText.Replace("\\r\\n", Environment.NewLine);

                // A parameter missing from the XML reads as null, and Replace with null deletes
                // the token.
                processText = processText.Replace("UL_TOKEN_APP_ID", UploadParameters["AppID"]);
                processText = processText.Replace("UL_TOKEN_AUTH_TOKEN", UploadParameters["AuthenticationToken"]);
                processText = processText.Replace("UL_TOKEN_USER", UploadParameters["UserID"]);
                processText = processText.Replace("UL_TOKEN_BOUNDARY_STRING", BoundaryString);

                return processText;
            }
            // Null or empty input is returned as it came in.
            return text;
        }

        /// <summary>
        /// Runs every template step for one file. It returns false when the run was cancelled, when
        /// the path is blank, or when a step stops the chain; it returns true otherwise.
        /// </summary>
        internal bool ProcessFileUploadJob(FileTransferItem fileItem)
        {
            bool success;
            // Here success is a stop flag: it starts as the cancel state, and each step result is
            // negated into it.
            lock (_cancelLock)
            {
                success = _cancel;
            }
            if (success == true)
            {
                return false;
            }
            lock (_processLock)
            {
                // Resets the file's byte count, so progress for a retried item starts from zero.
                fileItem.Progress.BytesTransferred = 0;

            }

            // A blank path ends the job with false before any request is made, the same result
            // Execute gets from a cancel.
            if (string.IsNullOrWhiteSpace(fileItem.LocalFilePath) == true)
            {
                return false;
            }


            for (int ux = 0; ux < _httpRequestList.Count; ux++)
            {
                ULHTTPRequest httpRequest = _httpRequestList[ux];

                // The templates are shared across files, so these fields are overwritten for each
                // file before the request is built.
                httpRequest.FileName = fileItem.FileName;
                httpRequest.VideoFileType = fileItem.FileType;
                httpRequest.FileId = fileItem.FileId;
                httpRequest.Parameters = fileItem.Parameters;

                Trace.WriteLine(string.Format("URL ({0},{1}): {2}",
                    ux.ToString(), httpRequest.Type, httpRequest.Url));
                // An HttpWebRequest carries a single request, so each step gets a new one from the
                // template URL.
                _httpRequest = (HttpWebRequest)HttpWebRequest.Create(httpRequest.Url);
                _httpRequest.ProtocolVersion = HttpVersion.Version11;
                _httpRequest.Method = httpRequest.Method;

                if (httpRequest.Headers != null)
                {
                    foreach (string headerKey in httpRequest.Headers.AllKeys)
                    {
                        // Header values are round-tripped from UTF-8 bytes to ASCII text; each
                        // non-ASCII byte becomes '?', so "é" (two bytes) ends up as "??".
                        string valueString = Encoding.ASCII.GetString(
                            Encoding.UTF8.GetBytes(httpRequest.HeaderValue(headerKey)));
                        // Content-Type, User-Agent and Connection are restricted headers on
                        // HttpWebRequest, so they go through properties; Headers.Add would throw
                        // for them.
                        if (string.Compare(headerKey, "Content-Type", true) == 0)
                        {
                            _httpRequest.ContentType = valueString;
                        }
                        else if (string.Compare(headerKey, "Content-Length", true) == 0)
                        {
                            // The configured Content-Length value is not used. It only switches on
                            // setting ContentLength from the computed body size in
                            // ProcessUploadMetadata; UploadFile always sets it.
                            _addContentLengthHeader = true;
                        }
                        else if (string.Compare(headerKey, "User-Agent", true) == 0)
                        {
                            _httpRequest.UserAgent = valueString;
                        }
                        else if (string.Compare(headerKey, "Connection", true) == 0)
                        {
                            // HttpWebRequest rejects "close" and "keep-alive" as Connection
                            // values, so those two are expressed through KeepAlive instead.
                            if (string.Compare(valueString, "close", true) == 0)
                            {
                                _httpRequest.KeepAlive = false;
                            }
                            else if (string.Compare(valueString, "keep-alive", true) == 0)
                            {
                                _httpRequest.KeepAlive = true;
                            }
                            else
                            {
                                _httpRequest.Connection = valueString;
                            }
                        }
                        else
                        {
                            // Any other header is added as given; Headers.Add still throws for the
                            // remaining restricted names.
                            _httpRequest.Headers.Add(headerKey, valueString);
                        }
                    }

                    Trace.WriteLine("Headers:", "FileUploadProcess");
                    Trace.WriteLine(_httpRequest.Headers.ToString());
                }
                // True for every step but the last; with 3 templates, steps 0 and 1 get true and
                // step 2 gets false.
                bool additionalProcessing = (ux < (_httpRequestList.Count - 1));
                if ((httpRequest.Type) == "Upload")
                {
                    // Each step method returns true to let the chain continue, and the negation
                    // turns that into the stop flag.
                    success = !UploadFile(httpRequest, fileItem, additionalProcessing);
                }
                else if (httpRequest.Type == "Metadata")
                {
                    success = !ProcessUploadMetadata(httpRequest, fileItem, additionalProcessing);
                }
                else if (httpRequest.Type == "Verify")
                {
                    success = !ProcessUploadVerify(httpRequest, fileItem, additionalProcessing);
                }
                else if (httpRequest.Type == "Complete")
                {
                    success = !ProcessUploadComplete(httpRequest, fileItem, additionalProcessing);
                }
                else
                {
                    // An unknown type sends nothing, and the stop flag keeps its current value.
                    Trace.WriteLine(
                        string.Format("Unrecognized HTTP request type: {0}", httpRequest.Type), "ProcessFileUploadJob");
                }

                // An aborted file counts as an error and skips its remaining steps.
                if (fileItem.Progress.Status == FileTransferStatus.ErrorAborted)
                {
                    _filesWithErrors++;
                    break;
                }
                // The chain also ends when a step has already marked the file Complete.
                if (success == true || fileItem.Progress.Status == FileTransferStatus.Complete)
                {
                    break;
                }

            }
            // Negates the stop flag back into the method's result: a stop (cancel) yields false.
            return success != true;
        }

        /// <summary>
        /// Streams form data, file header, file contents and trailer as one request body, then
        /// hands the response to the provider parser. It returns false only when cancelled.
        /// </summary>
        internal bool UploadFile(ULHTTPRequest req, FileTransferItem fileItem, bool additionalProcessing)
        {
            bool success = false;
            // Runs before any body write, because headers cannot change once GetRequestStream has
            // been called.
            _httpRequest.Headers.Add("Cache-Control", "no-cache");
            // With buffering off the body goes out as it is written rather than being held in
            // memory, so a large file is never loaded whole.
            _httpRequest.AllowWriteStreamBuffering = false;
            _httpRequest.Timeout = -1; //System.Threading.Timeout.Infinite;

            FileInfo fileInfo = new FileInfo(fileItem.LocalFilePath);
            // For example, a template ContentLength of 300 plus a 10,000-byte file gives 10,300;
            // the bytes written below must add up to this.
            long totalLength = (long)req.ContentLength + fileInfo.Length;
            // A streamed body must state its length, so it is set whether or not the template
            // lists Content-Length.
            _httpRequest.ContentLength = totalLength;
            Trace.WriteLine("Upload content length = " + totalLength, "FileUploadProcess");
            string formData = req.BodyData;
            string uploadFileHeader = req.UploadFileHeader;
            string uploadFileTrailer = req.UploadFileTrailer;
            Trace.WriteLine("Form Data:", "FileUploadProcess");
            Trace.WriteLine(formData);

            Trace.WriteLine("File Header:", "FileUploadProcess");
            Trace.WriteLine(uploadFileHeader);
            Trace.WriteLine("File Trailer:", "FileUploadProcess");
            Trace.WriteLine(uploadFileTrailer);

            lock (_processLock)
            {
                // Recomputed here, so the file's total matches the exact length this request
                // declares.
                fileItem.Progress.TotalBytes = (ulong)totalLength;
                fileItem.Progress.BytesTransferred = 0;
                _status = FileTransferStatus.Transferring;
                Trace.WriteLine(string.Format("Uploading file: {0}", fileItem.LocalFilePath), "FileUploadProcess");
            }

            Stream io;
            try
            {
                // A failure to open the stream marks the file aborted, which also counts it as
                // transferred, then throws WebRequestRejected; Execute counts it as an error.
                io = _httpRequest.GetRequestStream();
            }
            catch (WebException ex)
            {
                string str = ex.Message;

                ULError.ErrorCode err = ULError.ErrorCode.WebRequestRejected;
                UpdateStatus(fileItem.Progress, FileTransferStatus.ErrorAborted, 0);
                throw new ULException((int)err, str);
            }

            try
            {
                ulong headerBytes;
                // UTF-8 byte counts, not character counts, are added to progress because those are
                // what ContentLength measures.
                headerBytes = WriteString(io, formData);
                headerBytes += WriteString(io, uploadFileHeader);

                // Form data and file header are reported in a single progress update.
                UpdateStatus(fileItem.Progress, FileTransferStatus.Transferring, headerBytes);
                // The item is read through _currentFileIndex, which Execute has set to this same
                // file.
                WriteFile(io, _fileTransferItemList[_currentFileIndex]);
                lock (_cancelLock)
                {
                    success = _cancel;
                }

                // The flag is read after the body, so a cancel during WriteFile, which leaves the
                // body short, is handled here.
                if (success == true)
                {
                    // Abort drops the partly sent request, so no trailer is written and no
                    // response is read.
                    _httpRequest.Abort();

                    UpdateStatus(fileItem.Progress, FileTransferStatus.Cancelled, 0);
                    Trace.WriteLine(string.Format("FileUploadProcess: File upload cancelled: {0} of {1} bytes written",
                        fileItem.Progress.BytesTransferred, fileItem.Progress.TotalBytes));
                    Trace.WriteLine(System.DateTime.Now.ToString());
                   
                }
                else
                {
                    ulong trailerBytes;
                    // The trailer completes the body declared by ContentLength; only then is the
                    // response requested.
                    trailerBytes = WriteString(io, uploadFileTrailer);

                    UpdateStatus(fileItem.Progress, FileTransferStatus.Transferring, trailerBytes);

                    Trace.WriteLine(string.Format("FileUploadProcess: File content upload complete, file: {0} bytes written: {1}",
                        fileItem.FileName, fileItem.Progress.BytesTransferred));
                    Trace.WriteLine(System.DateTime.Now.ToString());

                    // GetResponse returns a response for HTTP error statuses too, so the parser
                    // also sees error bodies; it returns null only when no response arrived.
                    HttpWebResponse httpResponse = GetResponse();
                    if (httpResponse != null)
                    {
                        Trace.WriteLine("File content upload response received");
                        // The parser gets the Provider parameter and the step type to pick the
                        // response format; additionalProcessing tells it whether more steps
                        // follow.
                        ULHTTPResponse ulHttpResponse = ULHTTPResponse.ParseProviderResponse(
                            UploadParameters["Provider"], req.Type, httpResponse, fileItem, additionalProcessing);
                        httpResponse.Close();
                        ProcessCompletionResponse(ulHttpResponse, fileItem);
                    }
                    else
                    {
                        // No response at all marks the file ErrorAborted, with the failure message
                        // as its reason.
                        ProcessCompletionResponse(null, fileItem);
                    }
                    Trace.WriteLine(System.DateTime.Now.ToString());
                    io.Close();
                }
            }
            catch(ULException ulEx)
            {
                Trace.WriteLine(string.Format("ULException - FileUploadProcess.UploadFile: {0}", ulEx.Message));
                Trace.WriteLine(System.DateTime.Now.ToString());
                lock (_processLock)
                {
                    fileItem.Progress.ErrorReason = string.Format("Exception encountered during upload: {0}", ulEx.Message);
                }
                
                UpdateStatus(fileItem.Progress, FileTransferStatus.ErrorAborted, 0);
                // The file is already marked aborted; rethrowing lets Execute count it as an
                // error.
                throw ulEx;
            }
            finally
            {
                // Cleared on every exit, so no later step can reuse this request.
                _httpRequest = null;
            }
            // The local holds the cancel state, so this yields false only when cancelled.
            return success != true;

        }
        /// <summary>
        /// Returns the UTF-8 byte count rather than the string length; "é" is one character but
        /// counts 2.
        /// </summary>
        internal ulong WriteString(Stream io, string str)
        {
            Byte[] strBytes = Encoding.UTF8.GetBytes(str);
            io.Write(strBytes, 0, strBytes.Length);
            return (ulong)strBytes.Length;
        }
        /// <summary>
        /// Copies the file into the request stream in BufferSize chunks, reporting progress after
        /// each chunk and stopping at a cancel.
        /// </summary>
        internal void WriteFile(Stream io, FileTransferItem fileItem)
        {
            bool success;
            lock (_cancelLock)
            {
                success = _cancel;
            }
            if (success == true)
            {
                return;
            }
            // Opening a missing file throws here, and nothing in this method catches it.
            using (FileStream fileStream = new FileStream(fileItem.LocalFilePath, FileMode.Open, FileAccess.Read))
            {
                fileStream.Seek(0, SeekOrigin.Begin);
                Byte[] inBuffer = new Byte[this.BufferSize];

                int numBytesRead;
                // Read returns at most BufferSize bytes; a 25,000-byte file with the default size
                // goes out as 10,240, 10,240 and 4,520.
                while ((numBytesRead = fileStream.Read(inBuffer, 0, this.BufferSize)) > 0)
                {
                    lock (_cancelLock)
                    {
                        success = _cancel;
                    }
                    // A cancel between chunks leaves the body shorter than ContentLength;
                    // UploadFile then aborts the request.
                    if (success == true)
                    {
                        break;
                    }

                    try
                    {
                        io.Write(inBuffer, 0, numBytesRead);
                    }
                    catch(Exception wex) when (wex is WebException || wex is IOException)
                    {
                        // Write failures become a FileTransferFailed ULException. The trace shows
                        // the running total across all files, not this file's count.
                        ULError.ErrorCode err = ULError.ErrorCode.FileTransferFailed;
                        fileStream.Close();

                        Trace.WriteLine(string.Format("FileUploadProcess: Exception during file writing, bytes written {0}", _bytesTransferred));
                        Trace.Indent();
                        Trace.WriteLine("Description: " + wex.Message);
                        Trace.WriteLine(System.DateTime.Now.ToString());
                        Trace.Unindent();
                        throw new ULException((int)err, wex.Message);
                    }
                    // Progress grows only after a chunk is fully written.
                    UpdateStatus(fileItem.Progress, FileTransferStatus.Transferring, (ulong)numBytesRead);
                }
                fileStream.Close();

            }

        }
        /// <summary>
        /// Single place where byte counts, file status and completed-file counts change, all under
        /// one lock.
        /// </summary>
        internal void UpdateStatus(FileTransferProgress progress, FileTransferStatus status, ulong bytesWritten)
        {
            lock (_processLock)
            {
                // Bytes are added to both the run total and the file total, so callers pass only
                // the newly written amount, or 0 for a status-only change.
                _bytesTransferred += bytesWritten;
                progress.Status = status;
                progress.BytesTransferred += bytesWritten;

                // Each call with Complete or ErrorAborted counts one more file, and Execute
                // decides the final status by comparing this count with the file total.
                if (status == FileTransferStatus.Complete || status == FileTransferStatus.ErrorAborted)
                {
                    _filesTransferred++;
                }

                // Compute time remaining = (total bytes / (bytes transfered / seconds)) - seconds elapsed
                if (status == FileTransferStatus.Transferring || _filesTransferred < _totalFileCount)
                {
                    // For example, 5 seconds elapsed with 1,000,000 of 3,000,000 bytes sent gives
                    // 200,000 bytes/s and 10 seconds remaining.
                    TimeSpan diffTime = System.DateTime.Now - _startTime;
                    // Skips the estimate when no time has passed, so the rate is never divided by
                    // zero seconds.
                    if (diffTime.TotalSeconds > 0)
                    {
                        double bytesPerSec = _bytesTransferred / diffTime.TotalSeconds;
                        double timeRemaining = (_totalBytes - _bytesTransferred) / bytesPerSec;
                        _timeRemaining = (uint)timeRemaining;
                    }
                }
                else
                {
                    // Once every file is counted and the status is not Transferring, nothing
                    // remains, so the estimate is 0.
                    _timeRemaining = 0;
                }
            }
        }

        /// <summary>
        /// Sends a metadata step: GET just reads the response, while POST or PUT write BodyData
        /// when the template's ContentLength is positive. It always returns true, so the chain
        /// continues.
        /// </summary>
        internal bool ProcessUploadMetadata(ULHTTPRequest req, FileTransferItem fileItem, bool additionalProcessing)
        {
            bool success = false;
            HttpWebResponse httpResponse = null;

            try
            {
                // Method names compare case-insensitively, so "get" and "GET" take the same path.
                if (string.Compare(req.Method, "GET", true) == 0)
                {
                    httpResponse = GetResponse();
                }
                else if (string.Compare(req.Method, "POST", true) == 0 ||
                    string.Compare(req.Method, "PUT", true) == 0)
                {
                    // A POST or PUT with zero length, or any other method, sends nothing for this
                    // step.
                    int length = req.ContentLength;
                    if (length > 0)
                    {
                        // When the flag is off, HttpWebRequest's default write buffering works out
                        // the length itself.
                        if (_addContentLengthHeader == true)
                            _httpRequest.ContentLength = length;

                        Stream io = _httpRequest.GetRequestStream();
                        this.WriteString(io, req.BodyData);
                        httpResponse = GetResponse();
                        io.Close();
                    }
                }
            }
            catch(WebException webException)
            {
                // A failure here is traced and swallowed; the file is not marked aborted by it.
                if (httpResponse != null)
                {
                    httpResponse.Close();
                    httpResponse = null;
                }
                Trace.WriteLine("Exception encountered during Metadata processing: ", "FileUploadProcess");
                Trace.Indent();
                Trace.WriteLine("Description: " + webException.Message);
                Trace.Unindent();
            }
            

            // The response body is read and discarded, and a non-OK status is only traced.
            if (httpResponse != null)
            {
                if (httpResponse.StatusCode != HttpStatusCode.OK)
                {
                    Trace.WriteLine("Error returned from Metadata processing request", "ProcessUploadMetadata");
                }
                ULHTTPResponse.GetResponseString(httpResponse);
                httpResponse.Close();
            }
            // The metadata step completes the file only when it is the last step.
            if (!additionalProcessing)
            {
                UpdateStatus(fileItem.Progress, FileTransferStatus.Complete, 0);
            }
            Trace.WriteLine(System.DateTime.Now.ToString());
            _httpRequest = null;

            // The local never changes, so this always returns true.
            return success != true;
        }

        /// <summary>
        /// Sends the verify request and applies the provider's parsed status and error reason to
        /// the file. It returns true, or throws FileTransferFailed.
        /// </summary>
        internal bool ProcessUploadVerify(ULHTTPRequest req, FileTransferItem fileItem, bool additionalProcessing)
        {
            bool success = false;
            HttpWebResponse httpResponse = null;

            try
            {
                // GetResponse handles its own WebException, so the catch below only sees one
                // raised after it returns.
                httpResponse = GetResponse();
                if (httpResponse != null)
                {
                    Trace.WriteLine("File verification response received");
                    ULHTTPResponse ulHttpResponse = ULHTTPResponse.ParseProviderResponse(
                        UploadParameters["Provider"], req.Type, httpResponse, fileItem, additionalProcessing);
                    httpResponse.Close();
                    // A null parse result leaves the file's status unchanged.
                    if (ulHttpResponse != null)
                    {
                        UpdateStatus(fileItem.Progress, ulHttpResponse.Status, 0);
                        lock(_processLock)
                        {
                            fileItem.Progress.ErrorReason = ulHttpResponse.ErrorReason;
                        }
                    }
                }
                else
                {
                    // With no response the failure is only traced, and the file's status is left
                    // as it was.
                    Trace.WriteLine(
                        string.Format("Exception encountered during file verification: {0}", _responseText.ToString()));
                }

            }
            catch (WebException wex)
            {
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }
                // Wrapped as a ULException, so Execute counts the file as an error.
                ULError.ErrorCode err = ULError.ErrorCode.FileTransferFailed;
                Trace.WriteLine("FileUploadProcess: Exception during file verification");
                Trace.Indent();
                Trace.WriteLine("Description: " + wex.Message);
                Trace.WriteLine(System.DateTime.Now.ToString());
                Trace.Unindent();
                throw new ULException((int)err, wex.Message);
            }
            // Cleared so GetResponse is not called again on a finished request.
            _httpRequest = null;

            return success != true;
        }

        /// <summary>
        /// Sends the completion request and records its result through ProcessCompletionResponse.
        /// It returns true, or throws FileTransferFailed.
        /// </summary>
        internal bool ProcessUploadComplete(ULHTTPRequest req, FileTransferItem fileItem, bool additionalProcessing)
        {
            bool success = false;
            HttpWebResponse httpResponse = null;
            try
            {
                httpResponse = GetResponse();
                if (httpResponse != null)
                {
                    Trace.WriteLine("File completion response received");
                    ULHTTPResponse ulHttpResponse = ULHTTPResponse.ParseProviderResponse(
                        UploadParameters["Provider"], req.Type, httpResponse, fileItem, additionalProcessing);
                    httpResponse.Close();
                    ProcessCompletionResponse(ulHttpResponse, fileItem);
                }
                else
                {
                    // No response marks the file ErrorAborted, with the stored failure message as
                    // its reason.
                    ProcessCompletionResponse(null, fileItem);
                }
                
            }
            catch(WebException wex)
            {
                if (httpResponse != null)
                {
                    httpResponse.Close();
                }

                // Wrapped as a ULException, so Execute counts the file as an error.
                ULError.ErrorCode err = ULError.ErrorCode.FileTransferFailed;
                Trace.WriteLine("FileUploadProcess: Exception during file completion");
                Trace.Indent();
                Trace.WriteLine("Description: " + wex.Message);
                DateTime now = System.DateTime.Now;
                Trace.WriteLine(now.ToString());
                Trace.Unindent();
                throw new ULException((int)err, wex.Message);
            }
            Trace.WriteLine(System.DateTime.Now.ToString());

            _httpRequest = null;
            
            return success != true;
        }

        /// <summary>
        /// Applies a parsed provider response to a file (status, id, remote URL, reason), or marks
        /// the file aborted when there is none, then traces the outcome.
        /// </summary>
        internal void ProcessCompletionResponse(ULHTTPResponse ulHttpResponse, FileTransferItem fileItem)
        {
            if (ulHttpResponse != null)
            {
                // The status goes through UpdateStatus first, so Complete or ErrorAborted also
                // counts the file toward the run total.
                UpdateStatus(fileItem.Progress, ulHttpResponse.Status, 0);
                lock(_processLock)
                {
                    fileItem.FileId = ulHttpResponse.FileId;
                    fileItem.RemoteUrl = ulHttpResponse.RemoteURL;
                    fileItem.Progress.ErrorReason = ulHttpResponse.ErrorReason;
                }
            }
            else
            {
                // _responseText holds the message stored by the last GetResponse that got no HTTP
                // response.
                lock (_processLock)
                {
                    fileItem.Progress.ErrorReason = _responseText.ToString();
                }

                UpdateStatus(fileItem.Progress, FileTransferStatus.ErrorAborted, 0);
            }
            lock (_processLock)
            {
                // Processing is traced like Complete, because the upload itself succeeded even
                // though the provider has not finished.
                if (fileItem.Progress.Status == FileTransferStatus.Complete ||
                    fileItem.Progress.Status == FileTransferStatus.Processing)
                {
                    if (!string.IsNullOrEmpty(fileItem.FileId))
                    {
                        Trace.WriteLine(string.Format("Uploaded File ID: {0}", fileItem.FileId));
                    }
                    else
                    {
                        Trace.WriteLine("File Upload: no File ID available");
                    }
                    if (!string.IsNullOrEmpty(fileItem.RemoteUrl))
                    {
                        Trace.WriteLine(string.Format("File Upload Remote URL: {0}", fileItem.RemoteUrl));
                    }
                    else
                    {
                        Trace.WriteLine("File Upload: no Remote URL available");
                    }
                }
                else if (fileItem.Progress.Status == FileTransferStatus.ErrorAborted)
                {
                    Trace.WriteLine(string.Format("File Upload Error, Reason: {0}", fileItem.Progress.ErrorReason));
                }
            }
        }

        /// <summary>
        /// Sends the current _httpRequest. An HTTP error status still yields its response, while a
        /// failure without any response yields null and stores its message.
        /// </summary>
        internal HttpWebResponse GetResponse()
        {
            HttpWebResponse httpResponse = null;
            try
            {
                // HttpWebRequest throws a WebException for non-success statuses instead of
                // returning the response.
                httpResponse = (HttpWebResponse)_httpRequest.GetResponse();
                Trace.WriteLine("GetResponse, Status: " + httpResponse.StatusCode.ToString(),
                    "FileUploadProcess");
            }
            catch (WebException webException)
            {
                WebExceptionStatus status = webException.Status;
                if (status == WebExceptionStatus.ProtocolError)
                {
                    // A protocol error carries the server's response, so callers can parse error
                    // bodies like normal ones.
                    httpResponse = (HttpWebResponse)webException.Response;
                }
                else
                {
                    // Length is set to 0 before appending, so the buffer holds only the latest
                    // failure message.
                    httpResponse = null;
                    lock (_processLock)
                    {
                        _responseText.Length = 0;
                        _responseText.Append(webException.Message);
                    }
                }
                Trace.WriteLine(
                    string.Format("WebException, FileUploadProcess.GetResponse: {0}, Status: {1}", 
                    webException.Message, status));
            }
            return httpResponse;
        }
        #endregion
    }
}
