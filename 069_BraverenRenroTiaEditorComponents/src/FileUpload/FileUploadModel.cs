/*
 * Holds the files chosen for a cloud upload and drives their transfer through a connector taken
 * from the public interface registry. Setting Assets builds one detail record per asset, marking
 * non-file records skipped and repeated paths duplicate. Initialize then checks count,
 * connectivity and provider, creates an upload job and adds only pending files with their
 * description and tags. InitUpload validates the web session and free space, queues the job and
 * sets State to Uploading. A timer then reads job progress on pool threads and pushes messages and
 * state back through the dispatcher captured at construction, and EndUpload logs each item's
 * result and deactivates the job, with a lock object guarding the job across these threads.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.ULServices;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Threading;


namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    /// <summary>
    /// Per-asset record built by the Assets setter and read by Initialize; State decides whether
    /// the file is added to the job, and FailureMessage is filled only for assets whose record is
    /// not a file.
    /// </summary>
    class AssetUploadDetail
    {
        internal string DisplayName;
        internal string FileName;
        internal string FileDescription;
        internal IList<string> FileTags;

        internal AssetUploadState State;
        internal string FailureMessage;
    }
    /// <summary>
    /// Every real State change raises PropertyChanged("State"), and FileUploadWebUIView drives the
    /// whole dialog flow from those notifications.
    /// </summary>
    class FileUploadModel : Model, IFileUploadModel, IModel, INotifyPropertyChanged, IPublicInterface
    {
        private IList<IDbObject> assets;
        private List<AssetUploadDetail> assetdetails;

        private string uploadProviderName;

        private FileUploadModelState state;
        /// <summary>
        /// Explanation returned by GetStateMessage; each failing check in Initialize and InitUpload
        /// overwrites it, and it raises no change notification.
        /// </summary>
        private string stateMessage;
        private string _uploadMessage;
        /// <summary>
        /// Header prefix for UploadMessage, loaded lazily by its getter; it is separate from
        /// stateMessage, which GetStateMessage returns.
        /// </summary>
        private string _stateMessage;
        /// <summary>
        /// filesTotal is set by InitUpload and filesDone by each poll; neither raises a change
        /// notification.
        /// </summary>
        private int filesTotal;
        private int filesDone;

        public string Description
        {
            get
            {
                return "Transfer Files to Cloud model";
            }
        }

        // Cloud file transfer properties
        //
        private double uploadProgress = 0;
        private IULSCloudConnector connector;
        private IULSProvider provider;
        private IULSFileTransferJob job;
        private IULSFileTransferJobQueue transferQueue;
        /// <summary>
        /// Guards job against concurrent use by the timer callback, EndUpload and Shutdown, which
        /// can run on different threads.
        /// </summary>
        private object thislock = new Object();

        // progress update
        private System.Threading.Timer updateStateTimer;
        // Dispatcher object to go back to UI thread
        private Dispatcher myDispatcher;

        /// <summary>
        /// The dispatcher of the creating thread is captured, so the model must be built on the UI
        /// thread for polling updates to reach bindings there. If no connector is registered,
        /// Initialize later returns at once and the state stays UnInitliazed.
        /// </summary>
        public FileUploadModel()
        {
            assets = new List<IDbObject>();
            assetdetails = new List<AssetUploadDetail>();

            uploadProviderName = "";

            state = FileUploadModelState.UnInitliazed;
            stateMessage = LocalizationHelper.GetString("Not initialized");

            connector = PublicInterface.Get<IULSCloudConnector>();
            provider = null;
            job = null;
            myDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Select which files to upload (standard DbSettingSet)
        /// </summary>
        public virtual IList<IDbObject> Assets
        {
            get
            {
                return assets;
            }
            set
            {
                // Assigning the same list instance again does nothing, so items added to that list
                // in place are not picked up; assign a new list to rebuild the details. The value
                // must not be null, because the loop below enumerates it.
                if (ReferenceEquals(assets, value) == false)
                {
                    assets = value;

                    assetdetails.Clear();

                    foreach (IDbObject fileAsset in assets)
                    {
                        AssetUploadDetail detail = new AssetUploadDetail();

                        DbRecord record = fileAsset.Record;
                        // An asset without a record gets no detail at all, so it is neither
                        // uploaded nor reported.
                        if (record == null)
                            continue;

                        detail.DisplayName = record.DisplayName;

                        // A sub-record is resolved to its parent record so that the file behind it
                        // is uploaded, while DisplayName keeps the sub-record's own name.
                        if (record is DbSubRecord)
                            record = (record as DbSubRecord).SuperRecord;

                        DbFileRecord frec = record as DbFileRecord;

                        if (frec == null)
                        {
                            detail.State = AssetUploadState.skipped;
                            detail.FailureMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.NotAFile");
                        }
                        else
                        {
                            // The full path normalises the file name so the duplicate test
                            // compares like with like: two sub-records of one file give one
                            // pending detail and one dulplicate detail.
                            string filename = System.IO.Path.GetFullPath(frec.FullPath);

                            // Only details added earlier in this loop are searched, and names are
                            // compared with case-sensitive string equality.
                            detail.State = (assetdetails.Exists((a) => filename == a.FileName)) ? AssetUploadState.dulplicate : AssetUploadState.pending;

                            detail.FileName = filename;
                            detail.FileDescription = frec.Comment;
                            detail.FileTags = frec.TagList;
                        }

                        assetdetails.Add(detail);
                    }                        
                }
            }
        }

        /// <summary>
        /// Name of the cloud upload provider
        /// </summary>
        public virtual string UploadProviderName
        {
            get
            {
                return uploadProviderName;
            }
            set
            {
                // Must be set before Initialize, which looks the provider up by this name; it
                // raises no change notification.
                if (uploadProviderName != value)
                    uploadProviderName = value;
            }
        }

        /// <summary>
        /// State that Asset can be in:
        /// </summary>
        public virtual FileUploadModelState State
        {
            get
            {

                return state;
            }
            set
            {
                // Setting the current value again raises nothing, so the view sees each state only
                // once per change.
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Message describing the current Asset State
        /// </summary>
        public virtual string GetStateMessage()
        {
            return stateMessage;
        }

        /// <summary>
        /// Initialize the model: note the ordering imposed by setters with dependencies
        /// </summary>
        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            // Assets and UploadProviderName must be set before this call. Every failing check
            // returns with only stateMessage set and the state unchanged, so callers read
            // GetStateMessage to learn why.
            base.Initialize(info);

            // Without a connector not even the message is set, so GetStateMessage still returns
            // the constructor's "Not initialized" text.
            if (connector == null)
                return;

            // The count includes skipped and duplicate details, not just the files that will be
            // uploaded.
            if(assetdetails == null || assetdetails.Count() == 0)
            {
                stateMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.NoFiles");
                return;
            }
            
            // With a MaxTransferItemCount of 10, eleven details fail here even if some are
            // skipped, and the message is formatted with 10 as its argument.
            if (assetdetails.Count > connector.MaxTransferItemCount)
            {
                string text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.TooManyFiles");
                stateMessage = string.Format(text, connector.MaxTransferItemCount);
                return;
            }

            if(!connector.InternetOnline)
            {
                stateMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.NoInternet");
                return;
            }

            // Create a provider list and find the desired provider
            //
            IULSProviderList providerlist = connector.CreateProviderList(ProviderListTypes.websessions);

            // An unknown provider name leaves provider null, so no job is created and the
            // NoProvider message is shown.
            provider = providerlist.GetProvider(uploadProviderName);

            // Initialize a job
            //
            if (provider != null)
                job = connector.CreateFileTransferJob(provider, FileTransferDirection.upload);
                        
            if (job == null)
            {
                SetInitFailedStateMessage();
                return;
            }


            // Add items of interest to the transfer item list
            //
            IULSFileTransferItemList itemlist = job.FileTransferItemList;
            // Only details still pending are added; skipped and duplicate ones never reach the
            // job.
            foreach (AssetUploadDetail detail in assetdetails)
            {
                // If it is not OK to upload when initializing, wind up before preparing the session.
                //
                if (detail.State != AssetUploadState.pending)
                    continue;

                // The returned index is used to fetch the item just created; a null item marks the
                // detail skipped so it is left out of the upload.
                int itemindex = itemlist.AddFileTransferItem(detail.FileName);
                IULSFileTransferItem item = itemlist.GetFileTransferItem((uint)itemindex);

                if (item == null)
                {
                    detail.State = AssetUploadState.skipped;
                    continue;
                }

                // Apply any tagging or descriptions preload parameters to the
                // Web File Transfer job.  Note: This information is sent to the portal
                // and will be available after the job has been activated.
                //
                if (detail.FileDescription != null)
                    item.SetMetadataParameter("Description", detail.FileDescription);

                if (detail.FileTags != null)
                {
                    // The first tag sets the parameter and each later tag is appended with a
                    // comma, so tags "a", "b", "c" are sent as "a,b,c".
                    for (int i = 0; i < detail.FileTags.Count; i++)
                    {
                        if (i == 0)
                            item.SetMetadataParameter("Tags", detail.FileTags[i]);
                        else
                            item.AppendMetadataParameter("Tags", detail.FileTags[i], ",");
                    }
                }
            }

            // The field is assigned directly, bypassing the State setter, so reaching Initialized
            // raises no PropertyChanged.
            state = FileUploadModelState.Initialized;
            stateMessage = "initialized";
        }

        /// <summary>
        /// Shared by every job-related failure; the localized NoProvider text is formatted with the
        /// provider name as its argument.
        /// </summary>
        private void SetInitFailedStateMessage()
        {
            // If job is null, then log and report (probably not logged on.)
            //
            string text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.NoProvider");
            stateMessage = string.Format(text, uploadProviderName);
        }

        /// <summary>
        /// Clearing job under the lock makes a poll already waiting on the lock return at its null
        /// check instead of using a released job.
        /// </summary>
        public override bool Shutdown()
        {
            lock (thislock)
            {
                job = null;
                provider = null;
                return base.Shutdown();
            }
        }


        /// <summary>
        /// Empty until Initialize has created a job; the view navigates its browser to this
        /// address.
        /// </summary>
        public string UploadProviderUrl
        {
            get
            {             
                if (job == null)
                    return "";

                return job.WebAppUrl;
            }
        }

        /// <summary>
        /// Called by the view once the web page confirms the export. Each failure sets UploadError
        /// through the setter, so the view's handler stops polling, ends the job and closes the
        /// dialog.
        /// </summary>
        public bool InitUpload()
        {
            // Sanity check
            if (connector == null || job == null)
            {
                SetInitFailedStateMessage();
                State = FileUploadModelState.UploadError;
                return false;
            }

            transferQueue = connector.FileTransferJobQueue;
            if (transferQueue == null)
            {
                SetInitFailedStateMessage();
                State = FileUploadModelState.UploadError;
                return false;
            }

            // Attempt to initialize the transfer job
            //
            if (!job.ProcessWebSessionResult())
            {
                SetInitFailedStateMessage();
                State = FileUploadModelState.UploadError;
                return false;
            }

            //  Check if enough space
            filesTotal = (int) job.FileTransferItemList.Count;
            filesDone = 0;

            IULSParameterSet jobparams = job.TransferParameters;
            if (jobparams != null)
            {
                // SpaceAvailable is treated as units of 1024 bytes: "2048" becomes 2,097,152
                // bytes, and a larger total file size refuses the upload. A missing or non-numeric
                // value skips this check.
                string space = jobparams.GetParameter("SpaceAvailable");
                ulong size = 0;
                if (space != null && ulong.TryParse(space, out size))
                {
                    size *= 1024;
                    if (job.FileTransferItemList.TotalFileSize > size)
                    {
                        string text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.NotEnoughSpace");
                        string sizedesc = DescriptionHelper.GetSizeDescription(size, true);
                        stateMessage = string.Format(text, sizedesc, uploadProviderName);

                        State = FileUploadModelState.UploadError;
                        return false;
                    }
                }
            }


            // Place the job on the queue
            //
            if (!transferQueue.AddJob(job))
            {
                SetInitFailedStateMessage();
                State = FileUploadModelState.UploadError;
                return false;
            }

            stateMessage = "";
            State = FileUploadModelState.Uploading;
            return true;
        }

        /// <summary>
        /// Returns false when there is no connector, job or queue; otherwise it returns the result
        /// of deactivating the job.
        /// </summary>
        public bool EndUpload()
        {
            if (connector == null ||  job == null || transferQueue == null)
                return false;

            // Get final job status
            //
            bool ok = false;
            // The lock keeps a poll from reading the job while its final status is refreshed and
            // it is deactivated.
            lock (thislock)
            {
                // Update and check status
                // Note: Do not remove job from queue; this invalidates any iterators pointing to it.
                //

                job.UpdateTransferStatus();
                if ( job.FileTransferItemList != null )
                {
                    for (uint i = 0; i < job.FileTransferItemList.Count; i++)
                    {
                        IULSFileTransferItem itm = job.FileTransferItemList.GetFileTransferItem(i);
                        if (itm != null)
                        {
                            TraceHelper.WriteLine("File: " + itm.FileName + " " + itm.StatusLocalizedMessage + "(" + itm.TransferDetails + ")");
                        }
                    }
                }

                ok = job.Deactivate();

            }

            return ok;
        }


        /// <summary>
        /// The first callback fires after 100 ms and then every 2000 ms on a thread-pool thread,
        /// which is why the callback takes the lock and marshals updates to the UI.
        /// </summary>
        public void StartUploadStatePolling()
        {
            // update file upload status
            updateStateTimer = new System.Threading.Timer(UpdateUploadState, null, 100, 2000);
        }

        /// <summary>
        /// Does nothing when no timer is running, so every final-state handler in the view can call
        /// it unconditionally.
        /// </summary>
        public void StopUploadStatePolling()
        {
            if (updateStateTimer == null)
                return;

            updateStateTimer.Dispose();
            updateStateTimer = null;
        }

        /// <summary>
        /// Returns early unless the state is Uploading, so once a final state has been set, later
        /// ticks do nothing.
        /// </summary>
        private void UpdateUploadState(object t)
        {
            if (state != FileUploadModelState.Uploading)
                return;

            string currentitemname = "";
            int progress = 0;
            FileTransferStatus status = FileTransferStatus.pending;

            lock (thislock)
            {
                if (job == null)
                    return;

                job.UpdateTransferStatus();
                // The current file name is read from the item at the job's current index while the
                // lock is still held.
                currentitemname = job.FileTransferItemList.GetFileTransferItem(job.CurrentTransferFileIndex).FileName;

                // For example, 30 MB sent of 120 MB total gives 25; a zero total leaves progress
                // at 0 rather than dividing by zero.
                if (job.TotalTransferSize != 0)
                    progress = (int)((double)job.CurrentTransferSize / (double)job.TotalTransferSize * 100.0);

                status = job.Status;
                filesDone = (int)job.CurrentTransferCount;
            }    

            // Invoke runs each update synchronously on the UI thread. Failed and successful set
            // final states through the setter, which triggers the view's cleanup; pending shows a
            // waiting text, and any other status shows the current file name and percentage.
            switch (status)
            {
                case FileTransferStatus.failed:
                    myDispatcher.Invoke(() =>
                    {
                        UploadMessage = "";
                        State = FileUploadModelState.UploadError;
                    });
                    break;

                case FileTransferStatus.successful:
                    myDispatcher.Invoke(() =>
                    {
                        UploadMessage = "";
                        State = FileUploadModelState.UploadSuccess;
                    });
                    break;

                case FileTransferStatus.pending:
                    myDispatcher.Invoke(() =>
                    {
                        UploadMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.JobPending");
                    });
                    break;

                default:
                    myDispatcher.Invoke(() =>
                    {
                        string text = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.Model.Uploading");
                        UploadMessage = string.Format(text, currentitemname);
                        UploadProgress = progress;
                    });
                    break;
            }
        }

        /// <summary>
        /// The getter prefixes the lazily loaded header to the last message, so setting "" still
        /// shows the header alone. The setter raises a change even when the value is the same.
        /// </summary>
        public string UploadMessage
        {
            get
            {
                if (String.IsNullOrEmpty(_stateMessage))
                {
                    _stateMessage = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.FileUpload.FileUploadProgressControl.StateHeader");
                }
                return String.Format("{0}{1}", _stateMessage, _uploadMessage);
            }
            set
            {
                _uploadMessage = value;
                OnPropertyChanged("UploadMessage");
            }
        }

        /// <summary>
        /// Percentage from 0 to 100 written by the polling callback; every set raises a change.
        /// </summary>
        public double UploadProgress
        {
            get
            {
                return uploadProgress;
            }
            set
            {
                uploadProgress = value;
                OnPropertyChanged("UploadProgress");
            }
        }

        /// <summary>
        /// FilesTotal and FilesDone raise no change notifications, so bindings see their values
        /// only when they are read again.
        /// </summary>
        public int FilesTotal
        {
            get
            {
                return filesTotal;
            }
        }

        public int FilesDone
        {
            get
            {
                return filesDone;
            }
        }
    }
}
