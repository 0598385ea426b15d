/*
 * Drives a hover-previewed library of title looks, motions and menu buttons under the title
 * editor. A nested media library model is configured here, category collections are built from
 * three category lists, and picking a category sets an exact-group search pattern; the library
 * counts as open only when a pattern is set and the view returns records. Hovering an item for 250
 * ms applies it as a simulated command, while tapping applies it for real and resets the library.
 * A simulated motion arms a flag so that the titler's next AddMotion notification schedules a
 * delayed playback of that motion's time span. Moving the mouse out cancels any running simulation
 * and starts a 1.5 s timer that resets the library if the mouse has not come back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;

using ICommand = System.Windows.Input.ICommand;
using Debug = System.Diagnostics.Debug;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Contains the view model for the title editor lower library
    /// </summary>
    public class TitleLowerLibModel : BaseTitleEditorModel, ITitleLowerLibModel
    {
        #region private class variables

        /// <summary>
        /// Write-only through IMGPlayerModel. The motion timing, hover-off pause and motion apply
        /// paths use it without a null check, so it has to be set before those paths run.
        /// </summary>
        private IIMGPlayerModel _imgPlayerModel = null;
        /// <summary>
        /// sets the player model
        /// </summary>
        public IIMGPlayerModel IMGPlayerModel     { set { _imgPlayerModel = value; } }

        /// <summary>
        /// Media types
        /// </summary>
        public enum LibMediaTypes { Buttons, Looks, Motions }

        /// <summary>
        /// Bound through OpenLowerLibraryCommand; its string parameter names the media type to
        /// show.
        /// </summary>
        private ModelCommand _openLowerLibraryCommand = null;
        /// <summary>
        /// Passed into every category built by RebuildLowerLibCategories, so clicking a category
        /// runs SelectCategoryCommandExecute with the category name.
        /// </summary>
        private StateModelCommand _SelectCategoryCommand = null; 

        /// <summary>
        /// Nested library that holds the search filter and the hover and selection state. It stays
        /// null if CreateInstance returns null, and most members below then dereference it without
        /// a check.
        /// </summary>
        private IMediaLibraryModel _lowerLibraryModel = null;
        /// <summary>
        /// Backs IsLowerLibraryOpen. Only SetFXLibraryFilter sets it true, and only when a search
        /// pattern is active and the view has at least one record.
        /// </summary>
        private bool _isLowerLibraryOpen = false;
        private string _currentCategoryName = null;
        private string _currentCategoryDescription = null;
        /// <summary>
        /// Backs Categories. Writing this field directly skips the change notification that the
        /// property raises.
        /// </summary>
        public FxCategoriesCollection _Categories;
        /// <summary>
        /// Each element is itself an ArrayList read by position: [0] display name, [1] description,
        /// [2] image name and [3] category id. The same layout holds for the motion and button
        /// lists.
        /// </summary>
        private ArrayList _LooksCategoriesList = null;
        private ArrayList _MotionsCategoriesList = null;
        private ArrayList _ButtonsCategoriesList = null;
        
        /// <summary>
        /// Set only by SetMouseInLowerLibrary. It gates hover previews, the delayed hover apply and
        /// the leave timer's reset.
        /// </summary>
        bool _isMouseInLowerLibrary = false;
        /// <summary>
        /// One-shot 1.5 s timer. SetMouseInLowerLibrary starts it when the mouse leaves an open
        /// library, and both its tick and a category selection stop it.
        /// </summary>
        private DispatcherTimer _mouseLeaveLowerLibraryTimer = null;
        
        /// <summary>
        /// Last parameter passed to SelectCategoryCommandExecute. It is used to find the category
        /// description and to decide whether the empty-category message is shown.
        /// </summary>
        private string _CurrentCategory = "";

        /// <summary>
        /// Set by ApplyLowerLibItem to the Simulate flag of a motion. The first AddMotion
        /// notification consumes it, so only previews start playback.
        /// </summary>
        private bool _startPlayingMotion = false;
        /// <summary>
        /// Mirrors the Simulate flag of the most recent command that started executing.
        /// SetMouseInLowerLibrary reads it to decide whether a simulation must be cancelled.
        /// </summary>
        private bool _isCommandExecutingInSimulation = false;

        /// <summary>
        /// Type ids looked up once in the constructor. They are compared against record asset types
        /// to route an item to the look, motion or button command.
        /// </summary>
        private uint _titleLookAssetType;
        private uint _titleMotionAssetType;
        private uint _menuButtonAssetType;

        /// <summary>
        /// Created lazily on the first motion preview and reused afterwards. It waits 250 ms before
        /// playback starts.
        /// </summary>
        private DispatcherTimer _delayMotionPlayTimer = null;

        /// <summary>
        /// Absolute player times in seconds, computed from the player start position plus the
        /// titler object times when an AddMotion notification arrives.
        /// </summary>
        private double _startTimeMotionPlay;
        private double _endTimeMotionPlay;
        /// <summary>
        /// Arms the delayed playback. Playback, hover-off and a new motion apply all clear it, so a
        /// timer tick that arrives after any of them does nothing.
        /// </summary>
        private bool _delayMotionPlay = false;

        /// <summary>
        /// Starts as Looks, matching the media type mask that the constructor sets.
        /// </summary>
        private LibMediaTypes _selectedMediaType = LibMediaTypes.Looks;

        /// <summary>
        /// Created lazily on the first hover. It debounces hovering so that only an item held for
        /// 250 ms is previewed.
        /// </summary>
        private DispatcherTimer _hoverTimer = null;

        #endregion private class variables

        /// <summary>
        /// Default constructor
        /// </summary>
        public TitleLowerLibModel()
        {
            // Save asset types
            _menuButtonAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.MenuButton);
            // The three ids must be read before the library is configured, because GetAssetType
            // below returns these fields.
            _titleLookAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook);
            _titleMotionAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion);

            Debug.Assert(null == _mouseLeaveLowerLibraryTimer);
            // DispatcherTimer runs its ticks on the UI thread, so the tick handler can touch bound
            // properties directly.
            _mouseLeaveLowerLibraryTimer = new DispatcherTimer();
            _mouseLeaveLowerLibraryTimer.Interval = TimeSpan.FromMilliseconds(1500);
            _mouseLeaveLowerLibraryTimer.Tick += new EventHandler(OnMouseLeaveLowerLibraryElapsed);
            _mouseLeaveLowerLibraryTimer.Stop();

            // Neither command is given a second delegate.
            _openLowerLibraryCommand = new ModelCommand(OpenLowerLibraryCommandExecute, null);
            _SelectCategoryCommand = new StateModelCommand(SelectCategoryCommandExecute, null, false);
            
            //Instantiate the Media Library Model
            _lowerLibraryModel = ClassTypeImplementingInterface.CreateInstance<IMediaLibraryModel>();
            // When no media library instance can be created, none of the settings, filters or
            // event handlers are set up.
            if (null != _lowerLibraryModel )
            {
                // our library window settings are not persisted, so we need to disable regular
                // media library setting restore (which will restore the settings from library dialog)
                _lowerLibraryModel.UseStoredSettings = false;

                // No grouping, sorted by name, large 64-pixel thumbnails, and playback of items
                // inside the browser turned off.
                _lowerLibraryModel.GroupKey = BrowserSortKey.None;
                _lowerLibraryModel.SortKey = BrowserSortKey.Name;
                _lowerLibraryModel.ItemDisplay = ItemDisplayStyle.Large;
                _lowerLibraryModel.ItemDisplayOptions = ItemDisplayOptions.ThumbnailView;
                _lowerLibraryModel.ItemDisplaySize = 64;
                _lowerLibraryModel.IsItemPlayEnabled = false;

                // Set the starting media type to Titles
                SelectedMediaType = LibMediaTypes.Looks;
                
                //Set the Media Type for the Media Library Model
                uint? titleLookTypeInfo = GetAssetType(_selectedMediaType);  //getting type id from media type
                // Looks always maps to one of the cached ids, so .Value cannot throw here. The
                // mask limits the view to that single asset type.
                _lowerLibraryModel.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new uint[] { titleLookTypeInfo.Value });                
                //Set the Effect Types, Formats and Categories for the Media Library
                _lowerLibraryModel.CurrentViewFilter.EffectFlags = Braveren.TaltaNia.AssetDb.DbEffectTypeFlags.eEffectTypeStateless | Braveren.TaltaNia.AssetDb.DbEffectTypeFlags.eEffectTypeStateful;

                ((INotifyPropertyChanged)_lowerLibraryModel).PropertyChanged += new PropertyChangedEventHandler(OnLowerLibraryModel_PropertyChanged);

                // Both a single tap and an execute (double tap) end in ExecuteTapped, so the two
                // gestures apply an item the same way.
                _lowerLibraryModel.BrowserItemTapped += new EventHandler<BrowserItemTappedEventArgs>(OnLowerLibraryModel_BrowserItemTapped);
                _lowerLibraryModel.BrowserItemExecute += new EventHandler<BrowserItemExecuteEventArgs>(OnLowerLibraryModel_BrowserItemDoubleTapped);
                                
                // Registers the library as a nested model of this one.
                AddNestedModel(_lowerLibraryModel);
            }
        }
        /// <summary>
        /// Callback when the model is resets. 
        /// </summary>
        public override void ResetModel()
        {
            // Rebuilds the categories, clears the filter and closes the library.
            ResetLowerLibrary();
        }

        /// <summary>
        /// Initializes the model. This structure of initialization should be adopted in all models.
        /// </summary>
        public override void InitializeModel()
        {
            // Same reset as ResetModel. Whichever category lists are already assigned decide the
            // categories shown.
            ResetLowerLibrary();
        }

        /// <summary>
        /// Called when the document is set
        /// </summary>
        public override void OnDocumentSet()
        {
        }

        /// <summary>
        /// Called before command execution; this model has no document state to update.
        /// </summary>
        protected override void ForceDocumentUpdate()
        {
        }

        /// <summary>
        /// Returns the description of the model. Used mostly for debugging purposes
        /// </summary>
        public override string Description
        {
            get { return "Title Lower Library Model"; }
        }

        /// <summary>
        /// Shuts down the model. Unregisters all event handlers and breaks all possible memory cycles.
        /// </summary>
        /// <returns></returns>
        public override bool Shutdown()
        {
            // The base shutdown runs first, and then the three handlers wired in the constructor
            // are detached.
            base.Shutdown();
            //Unregister Event Handlers
            if (null != _lowerLibraryModel)
            {
                _lowerLibraryModel.BrowserItemTapped -= OnLowerLibraryModel_BrowserItemTapped;
                ((INotifyPropertyChanged)_lowerLibraryModel).PropertyChanged -= OnLowerLibraryModel_PropertyChanged;
                _lowerLibraryModel.BrowserItemExecute -= OnLowerLibraryModel_BrowserItemDoubleTapped;
            }
            MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(TitleLowerLibModel).Name + " Model");
            return true;
        }

        /// <summary>
        /// Called when title has changed
        /// </summary>
        /// <param name="changedArgs"></param>
        public override void OnTitleChangedUIThread(Braveren.TaltaNia.TitleChangedEventArgs changedArgs)
        {
            // The base class handles the change first. Only AddMotion entries are acted on below.
            base.OnTitleChangedUIThread(changedArgs);

             foreach (Braveren.TaltaNia.TitleChangedInfo change in changedArgs.ChangedObjectIds)
             {
                 if (change.type == TitlerNotificationTypes.AddMotion)
                 {
                     // The work is queued at Send priority instead of running inline. The lambda
                     // captures this loop's change, so each AddMotion entry is evaluated on its
                     // own.
                     Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                     {
                         // Acts only when the last applied motion was a simulated preview.
                         // Clearing the flag at once means only the first AddMotion after a
                         // preview computes timing.
                         if (_startPlayingMotion == true)
                         {
                             _startPlayingMotion = false;

                             if (null == Adapter)
                             {
                                 return;
                             }

                             Adapter.Titler.SetRenderNaturalPosition(false, false);

                             double timeStart = 0;
                             double timeEnd = 0;
                             bool motionIsValid = false;

                             // The parameter names the motion phase. With StartPos at 10 s, an
                             // object spanning 2–7 s, an enter duration of 1.5 s and an exit
                             // duration of 1 s: Enter plays 12–13.5, Emphasis plays 12–17, and
                             // Exit plays 16–17.
                             switch (change.Parameter)
                             {
                                 case "Enter":
                                     timeStart = _imgPlayerModel.StartPos.Seconds + Adapter.Titler.GetObjectTimeStart(change.ObjectId1);
                                     timeEnd = timeStart + Adapter.Titler.GetEnterMotionDuration(change.ObjectId1);
                                     motionIsValid = true;
                                     break;

                                 case "Emphasis":
                                     timeStart = _imgPlayerModel.StartPos.Seconds + Adapter.Titler.GetObjectTimeStart(change.ObjectId1);
                                     timeEnd = _imgPlayerModel.StartPos.Seconds + Adapter.Titler.GetObjectTimeEnd(change.ObjectId1);
                                     motionIsValid = true;
                                     break;

                                 case "Exit":
                                     timeEnd = _imgPlayerModel.StartPos.Seconds + Adapter.Titler.GetObjectTimeEnd(change.ObjectId1);
                                     timeStart = timeEnd - Adapter.Titler.GetExitMotionDuration(change.ObjectId1);
                                     motionIsValid = true;
                                     break;

                                 // Any other phase is logged as an error, and no playback is
                                 // armed.
                                 default:
                                     string debug = "TitleEditorModel::Titler_Changed - unexpected motion type received: " + change.Parameter;
                                     ResDebug.wPrintf(RD.User, RD.Error, debug + "\n");
                                     motionIsValid = false;
                                     break;
                             }

                             if (motionIsValid)
                             {
                                 _startTimeMotionPlay = timeStart;
                                 _endTimeMotionPlay = timeEnd;

                                 // Armed before the timer starts. DelayMotionPlay checks this flag
                                 // again when the timer fires.
                                 _delayMotionPlay = true;

                                 // Pauses current playback so the preview can start from the new
                                 // span.
                                 if (_imgPlayerModel.IsPlaying == true)
                                 {
                                     _imgPlayerModel.Pause();
                                 }

                                 if (_delayMotionPlayTimer == null)
                                 {
                                     _delayMotionPlayTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher);
                                     _delayMotionPlayTimer.Interval = TimeSpan.FromMilliseconds(250);
                                     _delayMotionPlayTimer.Tick += new EventHandler(OnDelayMotionPlayTimerUp);
                                 }

                                 // Stop followed by Start restarts the 250 ms countdown. Several
                                 // AddMotion notifications in quick succession therefore lead to a
                                 // single playback of the last computed span.
                                 _delayMotionPlayTimer.Stop();
                                 _delayMotionPlayTimer.Start();
                             }
                         }
                     }), DispatcherPriority.Send);
                 }
             }
        }

        private void OnDelayMotionPlayTimerUp(Object sender, EventArgs e)
        {
            // Stopping the timer makes it fire only once per arming.
            _delayMotionPlayTimer.Stop();
            DelayMotionPlay();
        }

        private void DelayMotionPlay()
        {
            // Returns when the playback was disarmed during the 250 ms wait, for example by
            // hovering off an item or applying a new motion.
            if (_delayMotionPlay != true)
            {
                return;
            }

            Braveren.AppFramework.DebugLog.Traceln(RD.User, RD.Info, "start delayed motion playback");

            // Disarmed before playing, so a second tick cannot replay the same span.
            _delayMotionPlay = false;

            // Playback is skipped when the transport or its player is missing. The flag stays
            // cleared in that case.
            if ((_imgPlayerModel.TransportModel != null) && (_imgPlayerModel.TransportModel.Player != null))
            {
                _imgPlayerModel.Play((MTime)_startTimeMotionPlay, (MTime)_endTimeMotionPlay, 1.0, true);
            }
        }

        /// <summary>
        /// Load all the new categories
        /// </summary>
        private void RebuildLowerLibCategories()
        {
            // Both the category list and the asset type come from the current media type. If that
            // type's list has not been assigned, categories stays null.
            ArrayList catList = GetCategoryList(SelectedMediaType);
            uint? oType = GetAssetType(SelectedMediaType);

            FxCategoriesCollection categories = null;
            if ( (null != catList) && oType.HasValue )
            {
                categories = FxCategoriesCollection.GetCategories(DbEffectTypeFlags.eEffectTypeStateless, oType.Value, SelectCategoryCommand, catList, null);
            }

            // The My Looks category is added only for Looks, only when it is not already present,
            // and only when the looks feature is enabled.
            if ((SelectedMediaType == LibMediaTypes.Looks) && (catList != null) && (null != categories) && !ContainsMyLooksCategory(catList, categories))
            {
                if (IsFeatureEnabled[PixieFeatureenum.LooksFeatureAvailable.ToString()] == true)
                {
                    AddMyLooksCategory(catList, categories);
                }
            }

            // Always assigned and announced, including null when no list exists, so bound views
            // clear their old categories.
            Categories = categories;
        }

        private void AddMyLooksCategory(ArrayList catList, FxCategoriesCollection categories)
        {
            if ((catList == null) || (categories == null))
            {
                return;
            }

            string displayName = "";
            string description = "";
            string imageName = "";

            // Fixed id stored at index 3 of the category entry that represents My Looks.
            string lookId = "CATEGORY_MYLOOKS_LOOK_ID";

            // Every element must be an ArrayList, or the loop throws. Entries with fewer than four
            // elements are skipped, and the loop stops at the first match.
            foreach (ArrayList thisCat in catList)
            {
                if (thisCat.Count >= 4)
                {
                    string name = thisCat[3] as string;
                    if ((name != null) && (name == lookId))
                    {
                        displayName = thisCat[0] as string;
                        description = thisCat[1] as string;
                        imageName = thisCat[2] as string;
                        break;
                    }
                }
            }

            // Without a matching entry, or when its name is empty, no category is added.
            if (string.IsNullOrEmpty(displayName))
            {
                return;
            }

            // The display name is passed as both the category name and its shown name, and
            // ContainsMyLooksCategory relies on this to find it.
            FxCategoriesCollection.AddExpandCategory(displayName, displayName, imageName, description, categories);
        }

        /// <summary>
        /// Returns true only when the list has a My Looks entry and a category whose Name equals
        /// that entry's display name. It returns false for null inputs or when no entry is found.
        /// </summary>
        private bool ContainsMyLooksCategory(ArrayList catList, FxCategoriesCollection categories)
        {
            if ((catList == null) || (categories == null))
            {
                return false;
            }

            string displayName = "";

            string lookId = "CATEGORY_MYLOOKS_LOOK_ID";

            foreach (ArrayList thisCat in catList)
            {
                if (thisCat.Count >= 4)
                {
                    string name = thisCat[3] as string;
                    if ((name != null) && (name == lookId))
                    {
                        displayName = thisCat[0] as string;
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(displayName))
            {
                return false;
            }

            // Elements are enumerated as EffectCategory, so the collection is expected to hold
            // only that type.
            foreach (EffectCategory ec in categories)
            {
                if (ec.Name == displayName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the category list for the given media type
        /// </summary>
        /// <param name="libMediaType">media type</param>
        private ArrayList GetCategoryList(LibMediaTypes libMediaType)
        {
            // Returns null for any media type whose list has not been assigned yet.
            ArrayList catList = null;

            switch (libMediaType)
            {
                case LibMediaTypes.Buttons:
                    catList = ButtonsCategoriesList;
                    break;

                case LibMediaTypes.Looks:
                    catList = LooksCategoriesList;
                    break;

                case LibMediaTypes.Motions:
                    catList = MotionsCategoriesList;
                    break;
            }

            return catList;
        }

        /// <summary>
        /// Returns the asset type id for the given media type
        /// </summary>
        /// <param name="libMediaType">media type</param>
        private uint? GetAssetType(LibMediaTypes libMediaType)
        {
            // The default branch returns null only for values outside the three named members,
            // which can be reached through Enum.Parse of a numeric string.
            switch (libMediaType)
            {
                case LibMediaTypes.Buttons:
                    return _menuButtonAssetType;

                case LibMediaTypes.Looks:
                    return _titleLookAssetType;

                case LibMediaTypes.Motions:
                    return _titleMotionAssetType;

                default:
                    return null;
            }
        }

        /// <summary>
        /// OpenLowerLibraryCommand.
        /// targets buttons ("Buttons"), looks ("Looks"), and motions ("Motions").
        /// </summary>
        public ICommand OpenLowerLibraryCommand
        {
            get { return _openLowerLibraryCommand; }
        }

        private void OpenLowerLibraryCommandExecute(object parameter)
        {
            // Non-string parameters are ignored.
            if (parameter is string)
            {
                // Parsing ignores case, so "motions" selects Motions. If the name is unknown,
                // Enum.Parse throws before the assignment, and the type, categories and filter all
                // stay unchanged.
                try
                {
                    // set new library media type
                    SelectedMediaType = (LibMediaTypes)Enum.Parse(typeof(LibMediaTypes), parameter as string, true);

                    // before we update the query we need to make sure the default categories are up-to-date
                    // (e.g. in case clip library cleanup will change the list)
                    ResetLowerLibrary();

                    //Set the Media Type for the Media Library Model
                    uint? titleLookTypeInfo = GetAssetType(_selectedMediaType);  //getting type id from media type
                    // A numeric string such as "5" parses to an undefined value, and the mask then
                    // keeps its old asset type.
                    if (titleLookTypeInfo.HasValue)
                    {
                        _lowerLibraryModel.CurrentViewFilter.MediaTypeMask = new AssetTypeSet(new uint[] { titleLookTypeInfo.Value });
                    }
                }
                catch (System.ArgumentException)
                {
                    //We should never be here
                }
            }
        }

        /// <summary>
        /// Shows the motion categories for the lower library view.
        /// </summary>
        public ICommand SelectCategoryCommand
        {
            get { return _SelectCategoryCommand; }
        }

        public virtual void SelectCategoryCommandExecute(object Parameter)
        {
            // The open state is captured before the filter changes. It is needed to tell a
            // category switched off from one that has no records.
            bool lowerLibOpened = IsLowerLibraryOpen; // Check before the command executes and update anything
            if (Categories != null)
            {
                // Expands or collapses the clicked category within the collection.
                Categories.ToggleSubCategory(Parameter as string);
            }
            // Stopped so a leave timer still pending cannot reset the library right after a
            // selection.
            _mouseLeaveLowerLibraryTimer.Stop();
            // Selecting the active category again clears the pattern, which closes the library.
            SetFXLibraryFilter(Parameter as string);

            string strTemp = _CurrentCategory;
            _CurrentCategory = Parameter as string;

            // Looks up the description of the new _CurrentCategory in the current media type's
            // list.
            ResetCategoryDescription();

            //Check to see if the lower library is open, either execute the command or
            if (IsLowerLibraryOpen == false)
            {
                // The message is skipped only when the same category was clicked again while the
                // library was open, which is the switch-off case. For example, clicking an empty
                // category "B" while "A" is shown sets the pattern, finds no records and shows the
                // message.
                if ((lowerLibOpened == false) || ((lowerLibOpened == true) && (strTemp != _CurrentCategory)))
                {
                    // The message resource is formatted with the category name as its only
                    // argument.
                    string caption = Application.Current.Resources["TitleEditor.LowerLib.EmptyCategoryCaption"] as string;
                    string msg = String.Format(Application.Current.Resources["TitleEditor.LowerLib.EmptyCategoryMessage"] as string, Parameter as string);
                    BraverenMessageBox.Show(Application.Current.MainWindow, msg, caption, MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// An empty filter clears the pattern without a view refresh and closes the library. A
        /// non-empty filter toggles an exact-group pattern.
        /// </summary>
        private void SetFXLibraryFilter(string strFilter)
        {
            if (string.IsNullOrEmpty(strFilter))
            {
                _lowerLibraryModel.CurrentViewFilter.SearchPattern = "";
            }
            else
            {
                // For example, "Fades" becomes the quoted pattern "effectgroup:exact:Fades".
                string strFilterPattern = "\"effectgroup:exact:" + strFilter + "\"";

                // The same pattern twice in a row switches the filter off.
                if (strFilterPattern == _lowerLibraryModel.CurrentViewFilter.SearchPattern)
                {
                    _lowerLibraryModel.CurrentViewFilter.SearchPattern = "";
                }
                else
                {
                    _lowerLibraryModel.CurrentViewFilter.SearchPattern = strFilterPattern;
                }

                // The view is refreshed at once, so the record count checked below reflects the
                // new pattern.
                _lowerLibraryModel.IsUpdateViewEnabled = true;
                _lowerLibraryModel.UpdateDbViewImmediate();
            }

            // Open means an active pattern with at least one record. Both a cleared pattern and an
            // empty result close the library.
            if (!string.IsNullOrEmpty(_lowerLibraryModel.CurrentViewFilter.SearchPattern) && (_lowerLibraryModel.AssetRecordView.Count > 0))
            {
                IsLowerLibraryOpen = true;
            }
            else
            {
                IsLowerLibraryOpen = false;
            }
        }

        /// <summary>
        /// Property for getting the lower library model
        /// </summary>
        public IMediaLibraryModel LowerLibraryModel
        {
            get { return _lowerLibraryModel; }
        }

        /// <summary>
        /// property to get if the lower library is open or not
        /// </summary>
        public Boolean IsLowerLibraryOpen
        {
            get
            {
                return _isLowerLibraryOpen;
            }

            // Only this class can change the open state, and it always raises the notification,
            // even when the value is unchanged.
            private set
            {
                _isLowerLibraryOpen = value;
                OnPropertyChanged("IsLowerLibraryOpen");
            }
        }

        private void ResetLowerLibrary()
        {            
            // Categories are rebuilt before the filter is cleared, so the view and the category
            // list match the current media type.
            RebuildLowerLibCategories();
            SetFXLibraryFilter("");
            IsLowerLibraryOpen = false;
        }

        /// <summary>
        /// Property for setting the currently selected Media Type
        /// </summary>
        public LibMediaTypes SelectedMediaType
        {
            get
            {
                return _selectedMediaType;
            }

            set
            {
                // Changing the type here does not touch the filter or the categories. Callers
                // reset the library themselves.
                _selectedMediaType = value;
                OnPropertyChanged("SelectedMediaType");
            }
        }

        /// <summary>
        /// Property for the name of the category
        /// </summary>
        public string CurrentCategoryName
        {
            get
            {
                return _currentCategoryName;
            }

            set
            {
                _currentCategoryName = value;
                OnPropertyChanged("CurrentCategoryName");
            }
        }

        /// <summary>
        /// Property for the description of the category
        /// </summary>
        public string CurrentCategoryDescription
        {
            get
            {
                return _currentCategoryDescription;
            }

            set
            {
                _currentCategoryDescription = value;
                OnPropertyChanged("CurrentCategoryDescription");
            }
        }


        /// <summary>
        /// Resets the category name and description
        /// </summary>
        public void ResetCategoryDescription()
        {
            // Both values are cleared first, so they stay empty when no entry matches or no
            // category is set.
            CurrentCategoryName = "";
            CurrentCategoryDescription = "";

            ArrayList catList = GetCategoryList(SelectedMediaType);

            if (!string.IsNullOrEmpty(_CurrentCategory) && (catList != null))
            {
                foreach (ArrayList ali in catList)
                {
                    // Compares against the display name at index 0. There is no break, so when
                    // names repeat the last match wins, and each entry needs at least two
                    // elements.
                    if ((ali[0] as string) == _CurrentCategory)
                    {
                        CurrentCategoryName = ali[0] as string;
                        CurrentCategoryDescription = ali[1] as string;
                    }
                }
            }
        }

        /// <summary>
        /// Property for the lower library Categories
        /// </summary>
        public FxCategoriesCollection Categories
        {
            get { return _Categories; }

            set
            {
                // Raises a notification on every assignment, which RebuildLowerLibCategories
                // relies on.
                _Categories = value;
                OnPropertyChanged("Categories");
            }
        }

        /// <summary>
        /// Property for the Lower Library Categries for the Title Looks list
        /// </summary>
        public ArrayList LooksCategoriesList
        {
            get { return _LooksCategoriesList; }

            set
            {
                // Assigning any of the three lists rebuilds the categories for the selected type
                // and closes the library, even when the list belongs to another media type.
                _LooksCategoriesList = value;
                OnPropertyChanged("LooksCategoriesList");
                ResetLowerLibrary();
            }
        }

        /// <summary>
        /// Property for the Lower Library Categries for the Title Motion list
        /// </summary>
        public ArrayList MotionsCategoriesList
        {
            get { return _MotionsCategoriesList; }

            set
            {
                _MotionsCategoriesList = value;
                OnPropertyChanged("MotionsCategoriesList");
                ResetLowerLibrary();
            }
        }

        /// <summary>
        /// Property for the Lower Library Categries for the Title Button list
        /// </summary>
        public ArrayList ButtonsCategoriesList
        {
            get { return _ButtonsCategoriesList; }

            set
            {
                _ButtonsCategoriesList = value;
                OnPropertyChanged("ButtonsCategoriesList");
                ResetLowerLibrary();
            }
        }

        /// <summary>
        /// sets the mouse is in lower library boolean property
        /// </summary>
        /// <param name="Value">True if the mouse is over the lower library, false if not</param>
        public void SetMouseInLowerLibrary(bool Value)
        {
            // Entering the library only records the flag; all other work happens on leave.
            _isMouseInLowerLibrary = Value;

            if (!_isMouseInLowerLibrary)
            {
                //Start the timer to turn off the preview motion if it does not get turned off itself after 1.5 seconds
                _startPlayingMotion = false;

                if (_imgPlayerModel != null)
                {
                    _imgPlayerModel.SetPlayerSimulateMode(false);                                     
                }

                Braveren.AppFramework.DebugLog.Traceln(RD.User, RD.Info, "Set player simulate mode to false");

                // Reflects only the most recent command that started. When it was simulated,
                // playback is paused and the simulation is cancelled.
                if (_isCommandExecutingInSimulation == true)
                {
                    if ((_imgPlayerModel != null) && _imgPlayerModel.IsPlaying == true)
                    {
                        _imgPlayerModel.Pause();
                    }

                    Braveren.AppFramework.DebugLog.Traceln(RD.User, RD.Info, "Cancel motion simulation");
                    CommandSequence.CancelSimulation();
                }
                //Restart the timer
                if (IsLowerLibraryOpen == true)
                {
                    // The library is reset 1.5 s later unless the mouse comes back in the
                    // meantime.
                    _mouseLeaveLowerLibraryTimer.Start();
                }
                
            }
        }

        /// <summary>
        /// Hides the Lower Library
        /// </summary>
        /// <param name="sender">Object doing the sending</param>
        /// <param name="e">Event arguments</param>
        private void OnMouseLeaveLowerLibraryElapsed(Object sender, EventArgs e)
        {
            // One-shot: stopped first, so the reset happens at most once per leave.
            _mouseLeaveLowerLibraryTimer.Stop();

            // If the mouse has come back during the wait, the library stays as it is.
            if (!_isMouseInLowerLibrary)
            {
                ResetLowerLibrary();
            }
        }

        /// <summary>
        /// Takes care of PropertyChanged events from the media library. 
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Information about the property change.</param>
        private void OnLowerLibraryModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only hover changes are handled, and only while the mouse is inside the library.
            if (e.PropertyName == "HoverRecord")
            {
                if (_isMouseInLowerLibrary == false)
                {
                    return;
                }

                // uint.MaxValue means that no record is hovered.
                if (_lowerLibraryModel.HoverRecord != uint.MaxValue)
                {
                    if (_hoverTimer == null)
                    {
                        _hoverTimer = new DispatcherTimer(DispatcherPriority.Send, Application.Current.Dispatcher);
                        _hoverTimer.Interval = TimeSpan.FromMilliseconds(250);
                        _hoverTimer.Tick += new EventHandler(OnHoverTimerUp);
                    }

                    // Restarting the countdown means moving across items previews only the one
                    // held for 250 ms, while the description below updates at once.
                    _hoverTimer.Stop();
                    _hoverTimer.Start();

                    UpdateCategoryNameAndDescription(sender as IMediaLibraryModel);
                }
                else
                {
                    // Hovering off an item disarms any pending playback and pauses a preview that
                    // is running.
                    if (_imgPlayerModel.IsPlaying == true)
                    {
                        _delayMotionPlay = false;
                        _imgPlayerModel.Pause();
                    }
                }
            }
        }

        private void OnHoverTimerUp(Object sender, EventArgs e)
        {
            _hoverTimer.Stop();

            // Rechecked on tick, because the hover or the mouse may have left during the wait.
            if ((_lowerLibraryModel.HoverRecord != uint.MaxValue) && (_isMouseInLowerLibrary == true))
            {
                // Applied as a simulation, so the preview can be cancelled when the mouse leaves.
                ApplyLowerLibItem(_lowerLibraryModel.HoverRecord, true);
            }
        }

        private void UpdateCategoryNameAndDescription(IMediaLibraryModel iml)
        {
            if (iml == null)
            {
                return;
            }

            // Returns with nothing changed when no record is hovered.
            uint recordId = iml.HoverRecord;
            if (recordId == uint.MaxValue)
            {
                return;
            }

            IDbObject dbObj = iml.GetDbObject(recordId);
            // Records of other asset types leave the current name and description unchanged.
            if ((dbObj.Record.AssetType != _titleLookAssetType) &&
                (dbObj.Record.AssetType != _titleMotionAssetType) &&
                (dbObj.Record.AssetType != _menuButtonAssetType))
            {
                return;
            }

            // A sub-record is described through its parent effect record.
            DbFxRecord fxrec = dbObj.Record as DbFxRecord;
            if (fxrec == null)
            {
                DbSubRecord subrec = dbObj.Record as DbSubRecord;
                if (subrec != null)
                {
                    fxrec = subrec.SuperRecord as DbFxRecord;
                }
            }

            bool validDescFound = false;

            if (fxrec != null)
            {
                // The operator id is built from the record's engine, effect and UI guids, the same
                // three that ApplyLowerLibItem uses.
                OperatorId operId = new OperatorId(fxrec.EngineGuid, fxrec.EffectGuid, fxrec.UIGuid);

                IEffectManager efm = PublicInterface.Get<IEffectManager>();
                if (efm != null)
                {
                    IOperatorTypeDescription desc = ((IOperatorBaseManager)efm).GetOperatorTypeDescription(operId);
                    if (desc != null)
                    {
                        CurrentCategoryName = desc.name;
                        CurrentCategoryDescription = desc.description;

                        validDescFound = true;
                    }
                }
            }

            // Falls back to the description of the selected category when no operator description
            // is found.
            if (validDescFound == false)
            {
                ResetCategoryDescription();
            }
        }

        /// <summary>
        /// Callback fr when the item was tapped.
        /// </summary>
        /// <param name="sender"> Object that generated the eventr.</param>
        /// <param name="e">Event args.</param>
        private void OnLowerLibraryModel_BrowserItemTapped(object sender, BrowserItemTappedEventArgs e)
        {
            ExecuteTapped();
        }

        /// <summary>
        /// Callback for when the item is double tapped.
        /// </summary>
        /// <param name="sender"> Object that generated the eventr.</param>
        /// <param name="e">Event args.</param>
        private void OnLowerLibraryModel_BrowserItemDoubleTapped(object sender, BrowserItemExecuteEventArgs e)
        {
            ExecuteTapped();
        }

        private void ExecuteTapped()
        {
            // Stopped so that a pending hover preview cannot fire after the real apply.
            if (_hoverTimer != null)
            {
                _hoverTimer.Stop();
            }
            // Only the first selected record is applied. The library is reset afterwards, which
            // closes it.
            if (_lowerLibraryModel.SelectedDbObjects.Count > 0)
            {
                ApplyLowerLibItem(_lowerLibraryModel.SelectedDbObjects[0].Record.Id, false);
                ResetLowerLibrary();
            }
        }

        /// <summary>
        /// Override to receive command executed notification from the command sequence command dispatcher.
        /// </summary>
        /// <param name="sender">The command dispatcher.</param>
        /// <param name="e">Event information.</param>
        protected override void OnCommandExecuted(object sender, Braveren.AppFramework.CommandExecutedEventArgs e)
        {
            base.OnCommandExecuted(sender, e);

            Braveren.AppFramework.ICommandInfo commandInfo = e.CustomCommandInfo;
            // Simulated commands are ignored, so hover previews never rebuild the categories.
            if (commandInfo.Simulate == true)
            {
                return;
            }

            //After the command executes we have to see if we have to re-set any categories.
            if ((commandInfo.CommandType == typeof(IApplyLookTitleCommand)) ||
                (commandInfo.CommandType == typeof(IAddMotionTitleCommand)) ||
                (commandInfo.CommandType == typeof(ISaveLookTitleCommand)) ||
                (commandInfo.CommandType == typeof(ICreateDVDButtonLayersTitleCommand)))
            {
                // A real look, motion, saved look or button command can change the category lists.
                // They are rebuilt, and clearing the filter also closes the library.
                RebuildLowerLibCategories();               //get new categories
                SetFXLibraryFilter("");                    //and show all the new items
            }            
        }

        protected override void OnCommandExecuting(object sender, Braveren.AppFramework.CommandExecutingEventArgs e)
        {
            // Recorded before the base handler runs, so SetMouseInLowerLibrary sees the Simulate
            // flag of the command in progress.
            _isCommandExecutingInSimulation = e.CustomCommandInfo.Simulate;

            //let title editor model (base) handle the command executing event
            base.OnCommandExecuting(sender, e);
        }

        private void ApplyLowerLibItem(uint RecordId, bool Simulate)
        {
            IDbObject dbObj = _lowerLibraryModel.GetDbObject(RecordId);
            // Only effect records are applied. Unlike the description lookup, sub-records are not
            // followed to their parent.
            DbFxRecord rec = dbObj.Record as DbFxRecord;
            if (rec == null)
            {
                return;
            }

            if (rec.AssetType == _titleLookAssetType)
            {
                IApplyLookTitleCommand cmmd = CreateTitleCommand<IApplyLookTitleCommand>();
                if (cmmd == null)
                {
                    return;
                }

                IEffectManager fxm = PublicInterface.Get<IEffectManager>();

                OperatorId newOper = new OperatorId(rec.EngineGuid, rec.EffectGuid, rec.UIGuid);
                cmmd.Operator = newOper;

                cmmd.Simulate = Simulate;

                // Simulations run asynchronously, while real applies run synchronously through the
                // command sequence.
                if (Simulate == true)
                {
                    CommandSequence.ExecuteAsync(cmmd, null, null);
                }
                else
                {
                    CommandSequence.Execute(cmmd);
                }
            }
            else if (rec.AssetType == _titleMotionAssetType)
            {
                IAddMotionTitleCommand cmmd = CreateTitleCommand<IAddMotionTitleCommand>();
                if (cmmd == null)
                {
                    return;
                }

                if (_imgPlayerModel != null)
                {
                    // The player is put into or out of simulate mode to match the command before
                    // it runs.
                    _imgPlayerModel.SetPlayerSimulateMode(Simulate);
                }

                Braveren.AppFramework.DebugLog.Traceln(RD.User, RD.Info, "Set player simulate mode to {0}", Simulate);

                IEffectManager fxm = PublicInterface.Get<IEffectManager>();

                OperatorId newOper = new OperatorId(rec.EngineGuid, rec.EffectGuid, rec.UIGuid);
                cmmd.Operator = newOper;

                cmmd.MotionName = rec.DisplayName;

                cmmd.Simulate = Simulate;

                // Arms playback only for a preview. The AddMotion notification that this command
                // causes then computes the span to play.
                _startPlayingMotion = Simulate;

                Braveren.AppFramework.DebugLog.Traceln(RD.User, RD.Info, "apply motion: {0}, simulate: {1}", rec.DisplayName, Simulate);


                // Any earlier pending playback is disarmed and the player paused, so an older span
                // cannot play over the new motion.
                _delayMotionPlay = false;
                _imgPlayerModel.Pause();

                if (Simulate == true)
                {
                    CommandSequence.ExecuteAsync(cmmd, null, null);
                }
                else
                {
                    CommandSequence.Execute(cmmd);
                }
            }
            else if (rec.AssetType == _menuButtonAssetType)
            {
                // Buttons are never previewed, so hovering a button only updates the description.
                if (Simulate)
                {
                    // No simulation or preview for button
                    return;
                }

                ICreateDVDButtonLayersTitleCommand cmmd = CreateTitleCommand<ICreateDVDButtonLayersTitleCommand>();
                if (cmmd == null)
                {
                    return;
                }

                cmmd.Simulate = Simulate;
                // The button layers are created from the record's guid and placed at the origin.
                cmmd.AddInsertInfo(new RecordInsertInfo(rec.Guid));
                cmmd.PositionX = 0;
                cmmd.PositionY = 0;

                CommandSequence.Execute(cmmd);
            }
        }


    }
}
