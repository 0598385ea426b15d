/*
 * Runs scene detection or scene removal over a fixed list of library records on the calling
 * thread, one record after another. Callers set DetectionType, TimeIntervalSeconds and
 * UiDispatcher first, then call DetectScenes or RemoveScenes. Run looks up the analysis service,
 * the video scene detector and the asset database. For each record it sets or clears the HasScenes
 * flag, saves the record and refreshes the library's cached copy. CancelDetection and Shutdown
 * only set a volatile flag that the loop checks before each record. Every outcome reaches
 * listeners through DetectionEnded, which is sent to UiDispatcher when it is raised from another
 * thread.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Detects (or removes) the scenes of the chosen library videos with the engine's video scene
    /// detector, one file after the other, and tells the detection window how it ended.
    /// </summary>
    internal class SceneDetectionModel
    {
        private readonly MediaLibraryModel _libraryModel;
        private readonly IList<IDbObject> _dbObjects;
        /// <summary>
        /// Volatile so that a read of IsDetectionRunning from another thread sees the last value
        /// Run wrote.
        /// </summary>
        private volatile bool _isDetectionRunning;
        /// <summary>
        /// Cleared at the start of every Run and read only at the top of the loop.
        /// </summary>
        private volatile bool _isCancelRequested;

        /// <summary>
        /// Raised once with FileSucceeded for each saved record, then once more from Run's finally
        /// with the overall reason. With three records that all succeed, a handler sees
        /// FileSucceeded three times and then AllSucceeded.
        /// </summary>
        public event EventHandler<DetectionEndedEventArgs> DetectionEnded;

        public SceneDetectionModel(MediaLibraryModel libraryModel, IList<IDbObject> dbObjects)
            : this(libraryModel, dbObjects, false)
        {
        }

        public SceneDetectionModel(MediaLibraryModel libraryModel, IList<IDbObject> dbObjects, bool isAutoDetecting)
        {
            _libraryModel = libraryModel;
            // A null list becomes empty, so Run only raises the final event and
            // IsScenesViewAvailable is false.
            _dbObjects = dbObjects ?? new List<IDbObject>();
            IsAutoDetecting = isAutoDetecting;
            DetectionType = SceneDetectionType.Content;
        }

        /// <summary>
        /// The import marked the file for a scene detection once it has completed.
        /// </summary>
        public static bool IsMarkedForAutoSceneDetect(DbRecord record)
        {
            // A null record counts as unmarked, and flag bits other than AutoSceneDetect are
            // ignored.
            return record != null && (record.StatusFlags & DbRecordStatusFlags.AutoSceneDetect) != 0;
        }

        public SceneDetectionType DetectionType { get; set; }

        /// <summary>
        /// Read only when DetectionType is Interval, and then cast to MTime for the detector.
        /// </summary>
        public double TimeIntervalSeconds { get; set; }

        public double TimeIntervalFrameRate { get; set; }

        public Dispatcher UiDispatcher { get; set; }

        /// <summary>
        /// The detection starts by itself, for a file just imported.
        /// </summary>
        public bool IsAutoDetecting { get; private set; }

        public bool IsDetectionRunning
        {
            get { return _isDetectionRunning; }
        }

        /// <summary>
        /// The scenes view shows the scenes of one record.
        /// </summary>
        public bool IsScenesViewAvailable
        {
            // Needs exactly one record, because EnterScenesView selects _dbObjects[0].
            get { return _dbObjects.Count == 1 && _libraryModel != null; }
        }

        /// <summary>
        /// None while the detection has not ended.
        /// </summary>
        public DetectionEndedReason DetectionEndedWithReason { get; private set; }

        public void DetectScenes()
        {
            Run(false);
        }

        public void RemoveScenes()
        {
            Run(true);
        }

        /// <summary>
        /// The file being analysed is finished; the run ends before the next one.
        /// </summary>
        public void CancelDetection()
        {
            _isCancelRequested = true;
        }

        public void EnterScenesView()
        {
            if (!IsScenesViewAvailable)
                return;
            // The record is selected before the scenes view is turned on.
            _libraryModel.SingleSelect(_dbObjects[0].Record.Id);
            _libraryModel.IsScenesViewActive = true;
        }

        public void Shutdown()
        {
            _isCancelRequested = true;
            // Dropping every handler means a run still in progress finishes its current file and
            // then ends without notifying anyone.
            DetectionEnded = null;
        }

        private void Run(bool remove)
        {
            _isDetectionRunning = true;
            // Clearing the flag here discards any cancel that was requested before this run
            // started.
            _isCancelRequested = false;
            // Stays AllSucceeded unless a service is missing, a cancel is seen or a file fails.
            // Every early return still passes through finally, which publishes this value.
            DetectionEndedReason reason = DetectionEndedReason.AllSucceeded;
            try
            {
                IContentAnalysisService service = PublicInterface.Get<IContentAnalysisService>();
                IVideoSceneDetector detector = service != null ? service.GetAnalyzer(ContentAnalyzerIdentifier.VideoSceneDetector) as IVideoSceneDetector : null;
                IAssetDb assetDb = PublicInterface.Get<IAssetDb>();
                // If any of the three services is missing, no record is touched and the run ends
                // as Failed.
                if (detector == null || assetDb == null)
                {
                    reason = DetectionEndedReason.Failed;
                    return;
                }

                foreach (IDbObject dbObject in _dbObjects)
                {
                    if (_isCancelRequested)
                    {
                        reason = DetectionEndedReason.Canceled;
                        return;
                    }
                    DbRecord record = dbObject.Record;
                    bool hasScenes = false;
                    if (remove)
                    {
                        // Removal drops the cached analysis for the record's Guid. hasScenes stays
                        // false, so HasScenes is cleared below.
                        service.FlushCache(record.Guid);
                    }
                    else
                    {
                        // The same detector instance serves every record, so its settings are
                        // applied again each time.
                        detector.SceneType = DetectionType;
                        if (DetectionType == SceneDetectionType.Interval)
                            detector.TimeInterval = (MTime)TimeIntervalSeconds;
                        // If either SetContent or Analyze fails, the whole run stops as Failed.
                        // Records already processed keep their new flags, and later records are
                        // left untouched.
                        if (!detector.SetContent(record.Guid) || !detector.Analyze())
                        {
                            reason = DetectionEndedReason.Failed;
                            return;
                        }
                        hasScenes = detector.IsMetadataAvailable;
                    }

                    if (hasScenes)
                        record.StatusFlags |= DbRecordStatusFlags.HasScenes;
                    else
                        record.StatusFlags &= ~DbRecordStatusFlags.HasScenes;
                    // Each record is saved and refreshed on its own, so a later cancel or failure
                    // leaves the earlier records consistent.
                    assetDb.UpdateRecord(record);
                    _libraryModel.RefreshCachedDbObject(record.Id);
                    RaiseDetectionEnded(DetectionEndedReason.FileSucceeded);
                }
                // Reached only when every record was processed; the cancel and failure returns
                // skip it.
                detector.SetContent(Guid.Empty);
            }
            finally
            {
                _isDetectionRunning = false;
                // Set before the final event, so handlers that read DetectionEndedWithReason get
                // the final reason.
                DetectionEndedWithReason = reason;
                RaiseDetectionEnded(reason);
            }
        }

        /// <summary>
        /// Raised on the window's dispatcher, since the window shows message boxes and closes.
        /// </summary>
        private void RaiseDetectionEnded(DetectionEndedReason reason)
        {
            // Copied to a local first, so a Shutdown that clears the event after this point still
            // lets this one event go out.
            EventHandler<DetectionEndedEventArgs> handler = DetectionEnded;
            if (handler == null)
                return;
            DetectionEndedEventArgs args = new DetectionEndedEventArgs(reason);
            // The handler is called directly when no dispatcher is set or this thread already owns
            // it. Otherwise BeginInvoke queues the call without waiting, and Run continues before
            // the handler runs.
            if (UiDispatcher != null && !UiDispatcher.CheckAccess())
                UiDispatcher.BeginInvoke(handler, this, args);
            else
                handler(this, args);
        }
    }
}
