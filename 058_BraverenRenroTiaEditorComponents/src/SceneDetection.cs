/*
 * Adds scene commands to the media library's context menu for video assets: show and leave scenes
 * view, edit scenes, create a clip from a scene, and detect or remove scenes by content, by date
 * and time, or by a fixed interval. Init registers dynamic menu builders, and each one returns
 * zero or more ItemActions for the current object and selection. Their callbacks switch the
 * library model into or out of scenes view, or open a modal SceneDetectionWindow bound to a new
 * SceneDetectionModel. A single import subscription, shared across instances through static
 * fields, opens content detection on each file that finishes importing and is marked for automatic
 * detection. Shutdown unregisters the separator and three of the builders, and only the
 * subscribing instance detaches from import.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class SceneDetection
    {
        private IMediaLibraryModel _libraryModel;
        private IView _libraryView;
        /// <summary>
        /// Type id of "Video", cached in Init; it is compared against record asset types when
        /// choosing detect entries and when filtering the selection.
        /// </summary>
        private uint _videoType;

        /// <summary>
        /// Shared by all instances: the first Init to find it null fetches the import service and
        /// subscribes, so each import event reaches one handler, not one per instance.
        /// </summary>
        private static IAssetDbImport _dbImport;
        /// <summary>
        /// Hash code of the instance that subscribed; Shutdown compares against it so that only
        /// that instance unsubscribes and clears the shared reference.
        /// </summary>
        private static int _instanceAttachedToImport = 0;

        public void Init(IMediaLibraryModel libraryModel, IView libraryView)
        {
            _libraryModel = libraryModel;
            _libraryView = libraryView;
            _videoType = AssetDbHelper.GetTypeId("Video");
            var videoAppliedTypes = new AssetTypeSet(_videoType);
            // The numbers are menu positions: the separator at 149 sits just before the show, edit
            // and detect entries at 150 to 153, and Shutdown removes it by the same number.
            _libraryModel.RegisterSeparatorAction(videoAppliedTypes, 149);

            _libraryModel.RegisterDynamicItemAction(videoAppliedTypes, "scenes",
                "Show scenes", OnItemCreateShowScenesActions,
                150);

            var action = _libraryModel.RegisterDynamicItemAction(videoAppliedTypes, "edit",
                "Edit scenes", OnItemCreateEditScenes,
                151);
            action.IsAvailableInScenesView = true;

            // Registered a second time with a null type set; the builders handle a null dbObject,
            // which their comments tie to a context menu opened in scenes view with nothing
            // selected.
            action = _libraryModel.RegisterDynamicItemAction(null, "edit",
                "Edit scenes", OnItemCreateEditScenes,
                151);
            action.IsAvailableInScenesView = true;

            action = _libraryModel.RegisterDynamicItemAction(null, "leave scenes",
                "Leave scenes view",
                OnItemCreateLeaveScenesViewActions, 155);
            action.IsAvailableInScenesView = true;

            action = _libraryModel.RegisterDynamicItemAction(videoAppliedTypes, "detect",
                "detect", OnItemCreateDetectScenes,
                152);
            action.IsAvailableInScenesView = true;

            // Null-type counterpart of the detect entry above, placed at 153 instead of 152.
            action = _libraryModel.RegisterDynamicItemAction(null, "detect",
                "detect", OnItemCreateDetectScenes,
                153);
            action.IsAvailableInScenesView = true;
            
            action = _libraryModel.RegisterDynamicItemAction(videoAppliedTypes, "CreateClip", "CreateClip",
                OnItemCreateCreateClip, 112);
            action.IsAvailableInScenesView = true;

            // Only the first instance to reach this point subscribes; later instances leave the
            // shared subscription as it is.
            if (_dbImport == null)
            {
                _dbImport = PublicInterface.Get<IAssetDbImport>();
                _dbImport.ImportStatusChanged += OnImportStatusChanged;

                _instanceAttachedToImport = this.GetHashCode();
            }
        }

        /// <summary>
        /// Offers Create Clip only inside scenes view and only while the named feature flag is on;
        /// otherwise this builder adds nothing to the menu.
        /// </summary>
        private List<ItemAction> OnItemCreateCreateClip(IDbObject dbObject, ItemAction action)
        {
            var clipActions = new List<ItemAction>();
            if (!_libraryModel.IsScenesViewActive)
                return clipActions;

            if (!_libraryModel.IsFeatureEnabled[Braveren.RenroTia.ElromexTools.PixieFeatureenum.FuturePixie_ScanCreateScenes.ToString()])
                return clipActions;

            var clip = new ItemAction
            {
                Label = StringTranslator.GetString("ScenesView.CreateClip"),
                ActionCallback = OnCreateClip,
            };
            clipActions.Add(clip);

            

            return clipActions;
        }

        private void OnCreateClip(IDbObject dbObject, object dummy, IMediaLibraryModel libraryModel)
        {
            MediaBrowserBackEnd.CreateLibraryClip(dbObject);
        }

        private List<ItemAction> OnItemCreateLeaveScenesViewActions(IDbObject dbObject, ItemAction action)
        {
            var leaveScenesViewActions = new List<ItemAction>();
            if (!_libraryModel.IsScenesViewActive)
                return leaveScenesViewActions;
            var leaveScenesViewAction = new ItemAction
            {
                Label = StringTranslator.GetString("SceneDetection.contextMenuLeaveScenesViewString")
            };
            leaveScenesViewAction.ActionCallback = OnLeaveScenesView;
            leaveScenesViewActions.Add(leaveScenesViewAction);
            return leaveScenesViewActions;
        }

        private List<ItemAction> OnItemCreateShowScenesActions(IDbObject dbObject, ItemAction action)
        {
            var itemActions = new List<ItemAction>();
            if (_libraryModel.CanShowScenesFromSelection)
            {
                var showScenesAction = new ItemAction
                {
                    Label = StringTranslator.GetString("SceneDetection.contextMenuShowScenesString")
                };
                showScenesAction.ActionCallback = OnShowScenes;
                itemActions.Add(showScenesAction);
            }
            return itemActions;
        }

        private void OnShowScenes(IDbObject dbObject, object dummy, IMediaLibraryModel libraryModel)
        {
            // An offline record does not enter scenes view. When the missing-media service exists
            // and its relink prompt returns true, the single object is passed on for relinking,
            // and the method returns in either case.
            if ((dbObject is { Record: { }}) && ((dbObject.Record.StatusFlags & DbRecordStatusFlags.IS_OFFLINE) != 0))
            {
                var asslist = new List<IDbObject>() {dbObject};
                var missingMedia = PublicInterface.Get<IMissingMediaModel>();
                if (missingMedia != null && missingMedia.ShowRelinkNotification())
                {
                    missingMedia.RelinkMedia(asslist);
                }

                return;
            }
            libraryModel.IsScenesViewActive = true;
        }

        private void OnLeaveScenesView(IDbObject dbObject, object dummy, IMediaLibraryModel libraryModel)
        {
            libraryModel.IsScenesViewActive = false;
        }

        /// <summary>
        /// With no object, the detect entries are built only in scenes view and always include the
        /// remove entry. With an object, they are built only for video master records, not sub
        /// records, and include remove only when the record is flagged HasScenes.
        /// </summary>
        private List<ItemAction> OnItemCreateDetectScenes(IDbObject dbObject, ItemAction action)
        {
            var detectActions = new List<ItemAction>();
            if (dbObject == null)
            {
                // No dbObject; user opened context menu in scenes view
                // with no clip selected.
                if (_libraryModel.IsScenesViewActive)
                    AddDetectActions(action, detectActions, true);
            }
            else if (dbObject.Record.AssetType == _videoType && !(dbObject.Record is DbSubRecord))
            {
                AddDetectActions(action, detectActions, (dbObject.Record.StatusFlags & DbRecordStatusFlags.HasScenes) != 0);
            }
            return detectActions;
        }

        /// <summary>
        /// Offers Edit scenes for any object except a sub record, and with no object only while
        /// scenes view is active.
        /// </summary>
        private List<ItemAction> OnItemCreateEditScenes(IDbObject dbObject, ItemAction action)
        {
            var actions = new List<ItemAction>();
            if (dbObject == null && !_libraryModel.IsScenesViewActive)
                return actions;
            // Right-clicked in album or scene browser,
            // not in scenes view - no action.
            if (dbObject != null && dbObject.Record is DbSubRecord)
                return actions;
            var editAction = new ItemAction
            {
                Label = StringTranslator.GetString("SceneDetection.contextMenuEditScenesString")
            };
            editAction.ActionCallback = OnEditScenes;
            actions.Add(editAction);
            return actions;
        }

        private void OnEditScenes(IDbObject dbObject, object sceneTypeIdObj, IMediaLibraryModel libraryModel)
        {

            // The first use switches into scenes view; once there, an empty selection over a
            // non-empty grid gets its first record selected. In both cases the info player window
            // is then shown in Info mode.
            if (!libraryModel.IsScenesViewActive)
            {
                libraryModel.IsScenesViewActive = true;
            }
            else if (libraryModel.SelectedRecords.Count == 0 && libraryModel.AssetRecordView.Count > 0)
            {
                // If an album was opened as scenes view, no item is selected
                // since the items in the grid are sub records. Then in this
                // case select the first item.
                libraryModel.SingleSelect(libraryModel.AssetRecordView[0]);
            }
            Util.InfoPlayerWindow.EnsureVisible(libraryModel, Util.InfoPlayerMode.Info);
        }

        /// <summary>
        /// All the entries share OnDetectScenes and differ only by Tag, a one-letter code that
        /// OnDetectScenes maps to a detection type or to removal; the remove entry is added only
        /// when hasScenes is true.
        /// </summary>
        private void AddDetectActions(ItemAction mainAction, List<ItemAction> actions, bool hasScenes)
        {
            var detectAction = new ItemAction
            {
                Label = StringTranslator.GetString("SceneDetection.contextMenuDetectContentString")
            };
            detectAction.ActionCallback = OnDetectScenes;
            detectAction.Tag = "C";
            actions.Add(detectAction);

            var detectDateTimeAction = new ItemAction
            {
                Label = StringTranslator.GetString("SceneDetection.contextMenuDetectDateTimeString")
            };
            detectDateTimeAction.ActionCallback = OnDetectScenes;
            detectDateTimeAction.Tag = "D";
            actions.Add(detectDateTimeAction);

            var detectActionInterval = new ItemAction
            {
                Label = StringTranslator.GetString("SceneDetection.contextMenuDetectTimeIntervalString")
            };
            detectActionInterval.ActionCallback = OnDetectScenes;
            detectActionInterval.Tag = "I";
            actions.Add(detectActionInterval);

            if (hasScenes)
            {
                var removeAction = new ItemAction
                {
                    Label = StringTranslator.GetString("SceneDetection.contextMenuDetectRemoveString")
                };
                removeAction.ActionCallback = OnDetectScenes;
                removeAction.Tag = "R";
                actions.Add(removeAction);
            }
        }


        /// <summary>
        /// Unregisters by callback and by separator position, so it relies on Init having
        /// registered this instance's methods.
        /// </summary>
        public void Shutdown()
        {
            _libraryModel.UnregisterSeparatorAction(149);
            _libraryModel.UnregisterItemAction(OnItemCreateDetectScenes);
            _libraryModel.UnregisterItemAction(OnItemCreateShowScenesActions);
            _libraryModel.UnregisterItemAction(OnItemCreateCreateClip);

            // Another instance's Shutdown leaves the shared subscription in place; only the
            // subscribing instance removes the handler and clears _dbImport, so a later Init can
            // subscribe again.
            if (_dbImport != null)
            {
                if (this.GetHashCode() == _instanceAttachedToImport)
                {
                    _dbImport.ImportStatusChanged -= OnImportStatusChanged;
                    _dbImport = null;
                }
            }
        }

        private void OnDetectScenes(IDbObject dbObject, object sceneTypeIdObj, IMediaLibraryModel libraryModel)
        {
            bool removeScenes = false;
            // Set in one of the branches below: to the scenes view's master record when the menu
            // came from scenes view with no object, otherwise to the selected objects whose asset
            // type is video, which can leave the list empty.
            IList<IDbObject> dbObjects;

            // From menu in scenes view
            if (dbObject == null)
            {
                // Detect used in scenes view with no or several items selected
                dbObject = _libraryModel.GetDbObject(_libraryModel.CurrentViewFilter.ScenesViewMasterRecordId);
                dbObjects = new List<IDbObject>();
                
                // Always detect on the scenes view mater record, even if sub records selected
                dbObjects.Add(dbObject);
            }
            else
            {
                // From a dbObject in library
                dbObjects = new List<IDbObject>(_libraryModel.SelectedDbObjects.Where(dbo => dbo.Record.AssetType == _videoType));
            }

            // A tag that is not a string gives null, which falls to default and leaves the model's
            // detection type as constructed. "R" also leaves it unchanged but tells the window to
            // remove scenes.
            string actionType = sceneTypeIdObj as string;

            var model = new SceneDetectionModel(_libraryModel as MediaLibraryModel, dbObjects);

            switch (actionType)
            {
                case "C":
                    model.DetectionType = SceneDetectionType.Content;
                    break;
                case "D":
                    model.DetectionType = SceneDetectionType.DateAndTime;
                    break;
                case "I":
                    {
                        Window ownerWindow = Window.GetWindow(_libraryView.UIElement);
                        double intervalSeconds, timeIntervalFrameRate;
                        // A cancelled interval prompt, a mixed or missing frame rate, or a
                        // non-positive interval returns here, before any detection window opens.
                        if (!QueryTimeIntervalWithFrames(ownerWindow, dbObjects, out intervalSeconds, out timeIntervalFrameRate))
                            return;
                        model.DetectionType = SceneDetectionType.Interval;
                        model.TimeIntervalSeconds = intervalSeconds;
                        model.TimeIntervalFrameRate = timeIntervalFrameRate;
                        break;
                    }
                case "R":
                    removeScenes = true;
                    break;
                default:
                    break;
            }

            // The dialog is modal, so model.Shutdown runs only after the window closes, whatever
            // the outcome.
            var window = new SceneDetectionWindow();
            window.Owner = Window.GetWindow(_libraryView.UIElement);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Title = StringTranslator.GetString("SceneDetection.DialogWindowTitleString");
            window.DataContext = model;
            window.RemoveScenes = removeScenes;
            window.ShowDialog();

            model.Shutdown();
        }

        /// <summary>
        /// Requires every object to share one FrameLength, then converts it to a rate: a frame
        /// length of 0.04 s gives 1 / 0.04 = 25 frames per second. That rate is passed to the
        /// interval prompt and returned with the interval. Both outputs stay 0 on any false return.
        /// </summary>
        private bool QueryTimeIntervalWithFrames(Window ownerWindow, IList<IDbObject> dbObjects,
            out double timeIntervalSeconds, out double timeIntervalFrameRate)
        {
            timeIntervalSeconds = 0;
            timeIntervalFrameRate = 0;

            // Get frame rate from all selected objects.
            MTime mTime = MTime.Unassigned;
            bool firstObj = true;
            foreach (IDbObject dbObject in dbObjects)
            {
                if (firstObj)
                {
                    mTime = dbObject.Record.FrameLength;
                    firstObj = false;
                }
                else if (dbObject.Record.FrameLength != mTime)
                {
                    BraverenMessageBox.Show(ownerWindow,
                        StringTranslator.GetString("SceneDetection.FramerateWarningString"),
                        StringTranslator.GetString("SceneDetection.DialogWindowTitleString"),
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // An empty list leaves mTime Unassigned, so it also ends here with the error message,
            // as does an infinite frame length.
            if (!mTime.IsAssigned || mTime.IsInfinity)
            {
                BraverenMessageBox.Show(ownerWindow, "The database entry for the selected clip has no frame rate. Please re-import this file.", "Scene detection", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return false;
            }
            double frameRate = 1 / (double)mTime;

            double intervalSec;
            if (!QueryTimeInterval(ownerWindow, frameRate, out intervalSec))
                return false;

            timeIntervalSeconds = intervalSec;
            timeIntervalFrameRate = frameRate;

            return true;
        }

        private bool QueryTimeInterval(Window ownerWindow, double frameRate, out double intervalSec)
        {
            // Converts the mouse position over the main window to normalized screen coordinates,
            // and the prompt's top-left corner is placed there.
            Point windowPos = Screen.PointToNormalizedScreen(Application.Current.MainWindow,
                System.Windows.Input.Mouse.GetPosition(Application.Current.MainWindow));
            var window = new IntervalToolWindow(frameRate);
            window.Owner = ownerWindow;
            window.Title = StringTranslator.GetString("SceneDetection.IntervalWindowTitle");
            window.Left = windowPos.X;
            window.Top = windowPos.Y;
            window.ShowDialog();
            // DialogResult is nullable, so only an explicit true counts; an accepted interval of
            // zero or less still returns false.
            if (window.DialogResult == true)
            {
                intervalSec = (double)window.Time;
                return intervalSec > 0;
            }

            intervalSec = 0;
            return false;
        }

        /// <summary>
        /// Acts only on the Completed stage and only for records that the scene detection model
        /// marks for automatic detection.
        /// </summary>
        private void OnImportStatusChanged(object sender, ImportFileStatusEventArgs e)
        {
            if (e.Stage != ImportFileStage.Completed)
                return;

            var fileRecord = e.Record;
            if (!SceneDetectionModel.IsMarkedForAutoSceneDetect(fileRecord))
                return;

            // Refresh cached object in library model
            _libraryModel.RefreshCachedDbObject(e.Record.Id);
            // The refresh comes first so that GetDbObject returns the updated object. BeginInvoke
            // queues the modal dialog on the view's dispatcher and returns at once instead of
            // blocking inside the event handler.
            _libraryView.UIElement.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                new System.Action<IDbObject>(ShowSceneDetectionWindow), _libraryModel.GetDbObject(e.Record.Id));
        }

        /// <summary>
        /// Opens content detection for one object; unlike the menu path, the model is constructed
        /// with its third argument set to true.
        /// </summary>
        private void ShowSceneDetectionWindow(IDbObject dbObject)
        {
            var dbObjects = new List<IDbObject>() {dbObject};
            var model = new SceneDetectionModel(_libraryModel as MediaLibraryModel, dbObjects, true)
            { 
                 DetectionType = SceneDetectionType.Content
            };

            // Uses whichever application window is active as the owner, falling back to the
            // library view's window when none is active.
            Window ownerWindow =
                Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive)
                ?? Window.GetWindow(_libraryView.UIElement);

            var window = new SceneDetectionWindow
            {
                Owner = ownerWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = StringTranslator.GetString("SceneDetection.DialogWindowTitleString"),
                DataContext = model,
                RemoveScenes = false
            };
            window.ShowDialog();

            // Called after the modal dialog closes, as in the menu path.
            model.Shutdown();
        }
    }
}
