/*
 * Finds offline assets in the asset database and leads the user through relinking them. Requests
 * arrive through RelinkMedia or CheckDocumentMissingObjectsMessage and may ask the user first.
 * They end in ProcessMissingMedia on the UI thread, which fills the shared RelinkMissingMediaModel
 * with every offline record and runs the standard relink dialog. It then reimports each chosen
 * path and raises RelinkMissingMedia with the relinked record ids. Initialize must run before any
 * lookup because it supplies the database query object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.RenroTia.ElromexTools;
using System.Threading;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class MissingMediaModel : Model, IMissingMediaModel
    {
        /// <summary>
        /// One relink model is reused across all runs: its queue is cleared at the start of each
        /// run and its relinked results are cleared after import.
        /// </summary>
        private RelinkMissingMediaModel _relinkModel = new RelinkMissingMediaModel();
        /// <summary>
        /// Generated in response to user deciding to remedy missing media errors
        /// </summary>
        public event RelinkMissingMediaEventHandler RelinkMissingMedia;

        IAssetDbQuery _assetDbQuery;
        private bool _initialized;

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            // base.Initialize runs on every call, but the query service lookup happens only once.
            if (_initialized) return;
            _initialized = true;
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
        }


        #region IMissingMediaModel
        public void RelinkMedia(IEnumerable<IDbObject> objects)
        {
            // Passing true skips the yes/no prompt; the work still starts on a thread pool thread.
            RelinkCollection(objects, true);
        }
        #endregion

        /// <summary>
        /// Query AssetDb for offline assets and return them in a list()
        /// </summary>
        /// <returns></returns>
        List<IDbObject> FindMissingContent()
        {
            var dbObjs = new List<IDbObject>();
            string query = AssetDbHelper.BuildOfflineRecordQuery();
            List<uint> recordIds = _assetDbQuery.Query(query);
            // A null or empty id list yields an empty list. Sub-records are dropped after all
            // objects are fetched, so only top-level offline records reach the relink model.
            if (recordIds != null && recordIds.Count > 0)
            {
                foreach (var recordId in recordIds)
                {
                    dbObjs.Add(_assetDbQuery.GetDbObject(recordId));
                }

                //remove sub-records
                dbObjs = dbObjs.Select(dbObject => dbObject).Where(o => !(o.Record is DbSubRecord)).ToList();
            }
            return dbObjs;
        }

        /// <summary>
        /// When one or more media objects from itemArray are offline (meaning they are not found)
        /// the user will be given the choice of having those media files relinked.
        /// </summary>
        /// <param name="objects"></param>
        private void RelinkCollection(IEnumerable<IDbObject> objects, bool isDontShowNotification)
        {
            // Count() enumerates the sequence here, and ProcessMissingMedia enumerates it again
            // later on another thread; an empty sequence queues nothing.
            if (objects.Count() > 0)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    // The || short-circuits, so with isDontShowNotification true the prompt is
                    // never shown; with false, relinking runs only when the user answers Yes.
                    if (isDontShowNotification || ShowRelinkNotification())
                        ProcessMissingMedia(objects);
                });
            }
        }

        public bool ShowRelinkNotification()
        { 
            // When called from the worker thread, it runs itself again synchronously on the
            // dispatcher and returns that call's answer.
            if (!Application.Current.Dispatcher.CheckAccess()) return Application.Current.Dispatcher.Invoke(new Func<bool>(ShowRelinkNotification));
            MessageBoxResult response = BraverenMessageBox.Show(Application.Current.MainWindow, StringTranslator.GetString("MissingMedia.RelinkNotificationText"), StringTranslator.GetString("MissingMedia.RelinkNotificationTitle"), MessageBoxButton.YesNo, MessageBoxResult.Yes);
            // Any answer other than Yes, including closing the box, counts as declining.
            return response == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Show a notification message about missing (offline) clips
        /// used in opened document.
        /// </summary>
        /// <param name="usedMediaContainer">container which indicates the used clips of the opened document</param>
        public void CheckDocumentMissingObjectsMessage(IMediaContainer usedMediaContainer)
        {
            // A null container, a missing query service or a null media list ends the check
            // without showing any message.
            if (usedMediaContainer == null) return;
            IAssetDbQuery dbQuery = PublicInterface.Get<IAssetDbQuery>();
            List<IDbObject> offlineObjects = new List<IDbObject>();
            IList<Guid> mediaList = usedMediaContainer.GetMediaList();

            if (dbQuery != null && mediaList != null)
            {
                foreach (Guid id in mediaList)
                {
                    IDbObject dbObject = dbQuery.GetDbObject(id);
                    if (dbObject != null)
                    {
                        DbFileRecord record = dbObject.Record as DbFileRecord;
                        // Only file records whose status has the Offline bit set are collected;
                        // the bitwise test stays true when other flags are set alongside Offline.
                        if (record != null && (record.StatusFlags & DbRecordStatusFlags.Offline) != 0)
                        {
                            // The object is fetched again by record id through the query object
                            // from Initialize, rather than taken from dbObject.
                            offlineObjects.Add(_assetDbQuery.GetDbObject(record.Id));
                        }
                    }
                }

                if (offlineObjects.Count > 0)
                {
                    // The prompt appears only when at least one used clip is offline; on Yes, only
                    // those clips are passed on as the objects to relink.
                    if (BraverenMessageBox.Show(Application.Current.MainWindow, StringTranslator.GetString("MissingMedia.OpenedDocumentRelinkSuggestionText"), StringTranslator.GetString("MissingMedia.OpenedDocumentRelinkNotificationCaption"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes).Equals(MessageBoxResult.Yes))
                    {
                        ProcessMissingMedia(offlineObjects);
                    }
                }
            }
        }

        private void ProcessMissingMedia(IEnumerable<IDbObject> objects)
        {
            // Ensure we are on the main thread
            if (!Application.Current.Dispatcher.CheckAccess())
                Application.Current.Dispatcher.Invoke(new Action<IEnumerable<IDbObject>>(ProcessMissingMedia), objects);
            else
            {
                // The previous queue is cleared and every offline record in the database is added
                // before the dialog runs for the requested objects, so the model's queue holds all
                // offline records and not only the requested ones.
                _relinkModel.ClearMissingMediaQueue();
                //merge list of missing media to search in
                var allMissingMProcessor = FindMissingContent();
                _relinkModel.AddMissingMedia(allMissingMProcessor);
                IMissingMediaProcessor processor = new StandardDialogMissingMediaProcessor(_relinkModel);
                IDictionary<DbRecord, string> relinkedMedia = processor.Execute(objects);

                // Keys are copied before UpdateMissingMedia clears RelinkedMediaObjects. The
                // custom dialog processor returns that same dictionary, so without the copy the
                // event would receive no records.
                var recordsToBroadcast = relinkedMedia.Keys.ToList();
                UpdateMissingMedia(relinkedMedia);
                OnRelinkMissingMedia(recordsToBroadcast);
            }
        }

        private void UpdateMissingMedia(IDictionary<DbRecord, string> relinkedMedia)
        {
            // Import relinked media
            IAssetDbImport dbImport = PublicInterface.Get<IAssetDbImport>(); 
            foreach (var relined in relinkedMedia)
            {
              DbFileRecord file =  relined.Key as DbFileRecord;
              string path = relined.Value;
              //Collapse doubled backslashes unless the path is a network path starting with a double backslash
              if (!path.StartsWith(@"\\"))
              {
                  // For example, C:\\Media\\clip.mp4 with doubled separators becomes
                  // C:\Media\clip.mp4, while \\server\share\clip.mp4 is left unchanged.
                  path = path.Replace(@"\\", @"\");
              }
              // Records that are not file records are skipped; ImportFile takes the record by ref
              // and so may replace the local reference.
              if (file != null)
                  dbImport.ImportFile(path, true, ref file);
            }

            _relinkModel.RelinkedMediaObjects.Clear();
        }

        /// <summary>
        /// Broadcast the event Relinkmissingmedia
        /// </summary>
        /// <param name="relinkedRecords"></param>
        void OnRelinkMissingMedia(IEnumerable<DbRecord> relinkedRecords)
        {
            List<uint> relinkedRecordIds = new List<uint>();
            foreach (DbRecord rec in relinkedRecords)
            {
                relinkedRecordIds.Add(rec.Id);
            }
            // No event is raised when nothing was relinked or when no handler is attached.
            if (relinkedRecordIds.Count > 0 && RelinkMissingMedia != null)
                RelinkMissingMedia(relinkedRecordIds);
        }


        #region IPublicInterface Members

        public string Description
        {
            get { return "MissingMediaModel"; }
        }
        #endregion

    }
}
