/*
 * Keeps a tag editor's collection tree and a media library's view filter in step, and supplies the
 * collection entries of the library's item menus. Selecting collections in the tree rewrites the
 * filter's collection patterns, and UpdateSelectionFromFilter maps the filter back onto the tree.
 * When an import job ends, the tracker's event is sent to the WPF dispatcher. The target project
 * bin or collection is then retried for up to one second until it shows up. Hovering a record
 * starts a 250 ms timer that highlights that record's collections. Shutdown detaches every event
 * handler the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class LibraryCollectionsConnector
    {
        /// <summary>
        /// Taken from the rich model's LibraryModel, so the filter, menus and selection all act on
        /// that one library object.
        /// </summary>
        IMediaLibraryModel _libraryModel;

        RichLibraryModel _richLibModel;
        TagEditorModel _tagEditorModel;
        /// <summary>
        /// Created on the first hover change and reused afterwards; each tick runs once and then
        /// stops the timer.
        /// </summary>
        DispatcherTimer _highlightTimer;
        /// <summary>
        /// May be null when no import tracker is registered, so both subscribing and unsubscribing
        /// check it first.
        /// </summary>
        IMediaImportTracker _importTracker;
        /// <summary>
        /// Queried by the add-to-collection menu builder for recent and existing collection tags.
        /// </summary>
        IAssetDbQuery _assetDbQuery;

        // Constants
        readonly string _notTaggedPattern = "not collection:*";
        #region Public
        /// <summary>
        /// Wiring order matters: the editor gets the library's current filter before Initialize,
        /// handlers are attached next, and only then are the item menu actions registered and the
        /// services looked up.
        /// </summary>
        public LibraryCollectionsConnector(TagEditorModel taggingModel, RichLibraryModel richLibModel)
        {
            _tagEditorModel = taggingModel;

            _richLibModel = richLibModel;

            _libraryModel = richLibModel.LibraryModel;

            //Filter for populating the tag tree view
            _tagEditorModel.Filter = _libraryModel.CurrentViewFilter;

            // Called after Filter is assigned so initialization sees the library's current view
            // filter rather than a default one.
            _tagEditorModel.Initialize();

            //Selection signalling
            this.IsTrackingSelectionChanges = true;

            _tagEditorModel.PropertyChanged += OnTagEditorPropertyChanged;
            _tagEditorModel.AddTagExecuted += OnAddTagExecuted;
            _tagEditorModel.DeleteTagsExecuted += OnDeleteTagsExecuted;
            // The editor gets the same library instance this connector filters and tags through.
            _tagEditorModel.LibraryModel = _libraryModel;

            _libraryModel.PropertyChanged += OnLibraryPropertyChanged;
            _libraryModel.BrowserSelectionChanged += this.OnBrowserSelectionChanged;

            // collections menu actions
            if (_libraryModel.IsFeatureEnabled[PixieFeatureenum.Collections.ToString()])
            {
                // The add-to-collection submenu exists only when the Collections feature flag is
                // on; its callback rebuilds the entries each time an item's menu is built.
                ItemAction action = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes,
                    "AddToCollection", string.Empty, OnItemCreateAddToCollectionActions, 110);
                action.IsAvailableInScenesView = true;
            }
            // Registered whatever the feature flag is; its callback returns null when no remove
            // entry applies to the item.
            _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes,
                "RemoveCollection", string.Empty, OnRemoveFromOpenCollectionsCreateItem, 111);

            // Optional service; when it is absent, import-end handling is never hooked up.
            _importTracker = PublicInterface.Get<IMediaImportTracker>();
            if (_importTracker != null)
            {
                _importTracker.ImportJobEnded += OnImportJobEnded;
            }

            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
        }

        /// <summary>
        /// Write-only switch. Unsubscribing before subscribing means assigning true twice still
        /// attaches the handler once, so one tree selection change never rebuilds the filter twice.
        /// </summary>
        public bool IsTrackingSelectionChanges
        {
            set
            {
                if (value)
                {
                    _tagEditorModel.FilterSelectionModel.SelectionChanged -= this.OnTagEditorSelectionChanged; //avoid double handling
                    _tagEditorModel.FilterSelectionModel.SelectionChanged += this.OnTagEditorSelectionChanged;
                }
                else
                {
                    _tagEditorModel.FilterSelectionModel.SelectionChanged -= this.OnTagEditorSelectionChanged;
                }
            }
        }

        /// <summary>
        /// Reverses the constructor's subscriptions, starting with the tree selection handler.
        /// Registered item actions and the highlight timer are left as they are.
        /// </summary>
        public void Shutdown()
        {
            this.IsTrackingSelectionChanges = false;

            _tagEditorModel.PropertyChanged -= OnTagEditorPropertyChanged;
            _tagEditorModel.AddTagExecuted -= OnAddTagExecuted;
            _tagEditorModel.DeleteTagsExecuted -= OnDeleteTagsExecuted;

            _libraryModel.PropertyChanged -= OnLibraryPropertyChanged;
            _libraryModel.BrowserSelectionChanged -= this.OnBrowserSelectionChanged;

            if (_importTracker != null)
            {
                _importTracker.ImportJobEnded -= OnImportJobEnded;
            }
        }
        #endregion

        #region Actions

        /// <summary>
        /// Returns a single entry that opens the new-collection dialog and then tags the items with
        /// the name entered.
        /// </summary>
        private List<ItemAction> OnItemCreateNewCollectionActions(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            ItemAction newAction = new ItemAction();
            newAction.ActionCallback = OnItemNewCollectionAction;
            newAction.Label = StringTranslator.GetString("createNewCollectionMenuString");

            actions.Add(newAction);

            return actions;
        }

        /// <summary>
        /// Builds the add-to-collection submenu. Labels written as parent, then '|', then child,
        /// put every entry under the same parent label. The order is create-new, up to five recent
        /// collections, an optional divider, then the remaining collections.
        /// </summary>
        private List<ItemAction> OnItemCreateAddToCollectionActions(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            // Disable 'Add to Collections' for Pixie 'purchased' content
            PurchaseMusicItem purchaseMusic = PurchaseMusicItem.Create(dbObject);
            // Only a purchase music item that exists and is not yet purchased gets an empty list,
            // which means no add-to-collection entries at all.
            if (purchaseMusic != null && !purchaseMusic.IsPurchaseMusicPurchased())
            {
                return actions;
            }

            ILinkedToolTip linkedTooltip = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
            linkedTooltip.LinkedTooltipContent = StringTranslator.GetString("addToCollectionString");
            linkedTooltip.LinkedTooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
            linkedTooltip.LinkedTooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_08_2.Link");

            ItemAction newAction = new ItemAction()
            {
                ActionCallback = OnItemNewCollectionAction,
                Label = StringTranslator.GetString("addToCollectionString") + "|" +
                        StringTranslator.GetString("createNewCollectionMenuString"),
                LinkedTooltipInfoHolder = linkedTooltip
            };

            actions.Add(newAction);

            // get 5 most recently added collection tags
            List<string> firstList = new List<string>();
            // Counts the tags taken. With seven recent tags, the sixth makes reducer 6 and breaks
            // the loop, so only the first five in returned order are kept.
            int reducer = 0;
            foreach (string collection in _assetDbQuery.GetRecentlyAddedSystemTags(SystemTagsClass.Collection))
            {
                if (++reducer > 5)
                {
                    break;
                }
                firstList.Add(collection);
            }

            int firstListCount = 0;
            foreach (string collection in firstList)
            {
                // Recent collections that the record already has, or that no longer exist, are
                // dropped here.
                if (CheckAddCollectionAction(dbObject, collection))
                {
                    AddCollectionAction(collection, actions);
                    firstListCount++;
                }
            }

            // get rest of collection tags not in recently added set
            List<string> secondList = new List<string>();
            int secondListCount = 0;
            // The remaining collections, minus any already in the recent list (exact string
            // match). The same filter used for the recent list is applied again.
            foreach (string collection in _assetDbQuery.GetSystemTags(SystemTagsClass.Collection))
            {
                if (!firstList.Contains(collection))
                {
                    if (CheckAddCollectionAction(dbObject, collection))
                    {
                        secondList.Add(collection);
                        secondListCount++;
                    }
                }
            }

            // The divider is added only when both groups are non-empty. With three recent entries
            // and no others, no divider appears.
            if (firstListCount > 0 && secondListCount > 0)
            {
                // add divider as super label, will not map to any action so nothing will happen if you click on it
                ItemAction newDividerAction = new ItemAction();
                newDividerAction.Label = StringTranslator.GetString("addToCollectionString") + "|" + "--";

                actions.Add(newDividerAction);
            }

            foreach (string collection in secondList)
            {
                AddCollectionAction(collection, actions);
            }

            return actions;
        }

        /// <summary>
        /// The dialog is placed near the mouse, shifted 10 px left and 60 px up in main window
        /// coordinates before conversion to normalized screen space. A cancelled or empty name tags
        /// nothing.
        /// </summary>
        private void OnItemNewCollectionAction(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            Point clickPos = Mouse.GetPosition(Application.Current.MainWindow);
            clickPos.Offset(-10, -60);
            string collectionName = CreateNewCollectionDialog(
                StringTranslator.GetString("newCollectionWindowTitleString"),
                _tagEditorModel,
                Screen.PointToNormalizedScreen(Application.Current.MainWindow, clickPos), null);

            if (!string.IsNullOrEmpty(collectionName))
            {
                OnItemAddToCollection(dbObject, collectionName, libraryModel);
            }
        }

        /// <summary>
        /// The record check uses exact matching on the record's own tags. The existence check
        /// against the database ignores case under the current culture.
        /// </summary>
        private bool CheckAddCollectionAction(IDbObject dbObject, string collection)
        {
            // don't show 'add to collection' if the collection is already assigned to the record
            if (dbObject.Record.GetSystemTags(SystemTagsClass.Collection).Contains(collection))
            {
                return false;
            }

            // don't show 'add to collection' if the collection tag doesn't exist anymore
            if (!_assetDbQuery.GetSystemTags(SystemTagsClass.Collection).Contains(collection, StringComparer.CurrentCultureIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The collection name is kept in Tag so the shared callback knows which collection was
        /// picked.
        /// </summary>
        private void AddCollectionAction(string collection, List<ItemAction> actions)
        {
            ItemAction addCollectionAction = new ItemAction();
            addCollectionAction.Tag = collection;
            addCollectionAction.Label = StringTranslator.GetString("addToCollectionString") + "|" + collection;
            addCollectionAction.ActionCallback = OnItemAddToCollection;

            actions.Add(addCollectionAction);
        }

        /// <summary>
        /// The action's Tag is cast to string. The tag is applied through AddTagsToSelectedItems,
        /// so it reaches every selected library item, not only dbObject.
        /// </summary>
        private void OnItemAddToCollection(IDbObject dbObject, object collection, IMediaLibraryModel libraryModel)
        {
            List<string> collectionList = new List<string>();
            collectionList.Add((string)collection);

            libraryModel.AddTagsToSelectedItems(SystemTagsClass.Collection, collectionList);
        }

        /// <summary>
        /// Returns null, so no entry is shown, when the record has no collections or no collection
        /// is selected in the tree. One selected collection uses the singular label and two or more
        /// use the plural.
        /// </summary>
        private List<ItemAction> OnRemoveFromOpenCollectionsCreateItem(IDbObject dbObject, ItemAction action)
        {
            var recordCollections = dbObject.Record.GetSystemTags(SystemTagsClass.Collection);
            int selectedCollectionsCount = _tagEditorModel.FilterSelectionModel.SelectedItems.Count;

            if (recordCollections == null || recordCollections.Count() == 0 || selectedCollectionsCount == 0)
            {
                return null;
            }

            List<ItemAction> actions = new List<ItemAction>();

            ItemAction removeCollectionAction = new ItemAction();
            removeCollectionAction.AppliedAssetTypes = null;
            removeCollectionAction.Label = StringTranslator.GetString(selectedCollectionsCount > 1 ? "removeFromCollectionsString" : "removeFromCollectionString");
            removeCollectionAction.Tag = "RemoveFromCollections";
            removeCollectionAction.ActionCallback = OnRemoveFromOpenCollections;

            actions.Add(removeCollectionAction);

            return actions;
        }

        /// <summary>
        /// Removes every collection selected in the tree, by FullPath, from all selected library
        /// items, whichever of them the clicked record actually has.
        /// </summary>
        void OnRemoveFromOpenCollections(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            List<string> tagList = new List<string>();

            foreach (Tag openTag in _tagEditorModel.FilterSelectionModel.SelectedItems)
            {
                tagList.Add(openTag.FullPath);
            }

            libraryModel.RemoveTagsFromSelectedItems(SystemTagsClass.Collection, tagList);
        }

        /// <summary>
        /// Application.Current can be null, and then nothing is scheduled. The start time is stored
        /// as the current TickCount in milliseconds so the retry methods can measure how long they
        /// have waited. The project bin path is queued at Background priority and the collection
        /// path at Normal.
        /// </summary>
        void OnImportJobEnded(object sender, ImportJobEndedEventArgs e)
        {
            System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
            if (dispatcher != null)
            {
                if (e.SwitchToProjectBin)
                {
                    // human media import
                    dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string, TimeSpan>(OnImportJobEndedSwitchProjectBin), e.TagName, TimeSpan.FromMilliseconds(System.Environment.TickCount));
                }
                else if (e.SwitchToLatestCollection)
                {
                    // classic nonhuman media
                    dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<object, ImportJobEndedEventArgs, TimeSpan>(OnImportJobEndedSwitchCollection), sender, e, TimeSpan.FromMilliseconds(System.Environment.TickCount));
                }
            }
        }

        /// <summary>
        /// Retries at Background priority until SelectProjectBin succeeds or a second has passed.
        /// Started at tick 5000, a retry at 5600 (600 ms) is queued again, and one at 6050 (1050
        /// ms) gives up silently.
        /// </summary>
        void OnImportJobEndedSwitchProjectBin(string TagName, TimeSpan checkInTimestamp)
        {
            // Switch to the new project bin tab if it exists, otherwise defer and try again later as we wait for the asset database and UI to catch up.
            if (!_richLibModel.SelectProjectBin(TagName))
            {
                double elapsedTime = System.Environment.TickCount - checkInTimestamp.TotalMilliseconds;
                if (elapsedTime < 1000.0)
                {
                    System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
                    if (dispatcher != null)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string, TimeSpan>(OnImportJobEndedSwitchProjectBin), TagName, checkInTimestamp);
                    }
                }
            }
        }

        /// <summary>
        /// First selects the first post-metadata collection that already exists in the tree. It
        /// then switches to the job's latest import collection if asked, retrying at Background
        /// priority for up to a second while that tag has not yet appeared.
        /// </summary>
        void OnImportJobEndedSwitchCollection(object sender, ImportJobEndedEventArgs e, TimeSpan checkInTimestamp)
        {
            // Update collection selection and filter
            if (e.FilePostMetaData != null && e.FilePostMetaData.Collections != null)
            {
                foreach (string collection in e.FilePostMetaData.Collections)
                {
                    Tag selectedTag = _tagEditorModel.FindTag(collection);
                    if (selectedTag != null)
                    {
                        _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
                        _tagEditorModel.FilterSelectionModel.AddItem(selectedTag);
                        break;
                    }
                }
            }

            if (e.JobSummary.SwitchToLatestImportCollection)
            {
                Tag selectedTag = _tagEditorModel.FindTag(e.JobSummary.LatestImportCollectionName);
                if (selectedTag != null)
                {
                    // Create presetid if flag is set
                    if (e.JobSummary.NewLatestImportCollection)
                    {
                        // An existing preset is looked up by a label built from the collections
                        // group name and the collection name. A new preset is created when none is
                        // found or there is no navigation model.
                        string presetId = null;
                        if (_richLibModel.NavigationModel != null)
                        {
                            string label = _richLibModel.NavigationModel.CreatePresetLabel(StringTranslator.GetString("groupNameCollectionsString"),
                                                                                           e.JobSummary.LatestImportCollectionName);

                            presetId = _libraryModel.FindPresetByLabel(label);
                        }

                        if (string.IsNullOrEmpty(presetId))
                        {
                            presetId = _richLibModel.AddNewPreset();
                        }

                        // switch to preset that contains collection
                        _libraryModel.SwitchViewFilterPreset(presetId);

                        // Reset grouping and clear search
                        _libraryModel.RefreshGroupKey();
                        _libraryModel.CurrentViewFilter.ClearSearchFilters();
                    }

                    // The tree selection is replaced and the filter rebuilt with a full reset. The
                    // database view is then refreshed at once, before the imported records are
                    // assigned as the selection.
                    _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
                    _tagEditorModel.FilterSelectionModel.AddItem(selectedTag);
                    UpdateViewFilter(new List<Tag>() { selectedTag }, true);
                    _libraryModel.IsUpdateViewEnabled = true;
                    _libraryModel.UpdateDbViewImmediate();

                    // Select asset if possible. 
                    _libraryModel.SelectedRecords = e.ImportedRecordIds;
                    // When any imported record is selected, the scenes view is left and the first
                    // record becomes the single selection, followed by a selection-change-ended
                    // signal.
                    if (_libraryModel.SelectedRecords.Count > 0)
                    {
                        _libraryModel.IsScenesViewActive = false;
                        _libraryModel.SelectionModel.HasCurrentItem = false;
                        _libraryModel.SingleSelect(_libraryModel.SelectedRecords[0]);
                        _libraryModel.SelectionModel.TriggerSelectionChangeEnded();
                    }
                }
                else
                {
                    double elapsedTime = System.Environment.TickCount - checkInTimestamp.TotalMilliseconds;
                    if (elapsedTime < 1000.0)
                    {
                        System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current?.Dispatcher;
                        if (dispatcher != null)
                        {
                            dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<object, ImportJobEndedEventArgs, TimeSpan>(OnImportJobEndedSwitchCollection), sender, e, checkInTimestamp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the tree selection to the filter and then saves the ViewFilter options block, so
        /// the choice persists.
        /// </summary>
        public void UpdateFilterFromSelection(bool hasSelectionChanged)
        {
            UpdateViewFilter(_tagEditorModel.FilterSelectionModel.SelectedItems, hasSelectionChanged);
            _libraryModel.SaveOptions(LibraryOptionsBlock.ViewFilter);
        }

        /// <summary>
        /// An empty selection returns early and leaves the existing collection patterns in place.
        /// With hasSelectionChanged set, group filters, status flags, asset type flags and the
        /// media type mask are cleared, and grouping switches to collections. Each collection adds
        /// its Label, plus Label + "/" when it has children: "Trips" with a child gives "Trips" and
        /// "Trips/", while a leaf "Beach" gives only "Beach".
        /// </summary>
        void UpdateViewFilter(IList<Tag> selectedCollections, bool hasSelectionChanged)
        {
            if (selectedCollections.Count == 0)
            {
                return;
            }

            if (hasSelectionChanged)
            {
                _libraryModel.CurrentViewFilter.ClearGroupFilters(false);
                _libraryModel.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
                _libraryModel.CurrentViewFilter.ExcludedStatusFlags = DbRecordStatusFlags.None;

                _libraryModel.CurrentViewFilter.AssetTypeRequiredStatusFlags = null;
                _libraryModel.CurrentViewFilter.AssetTypeExcludedStatusFlags = null;

                _libraryModel.CurrentViewFilter.MediaTypeMask = new AssetTypeSet();
                _libraryModel.GroupKey = _libraryModel.CollectionsGroupKey;
            }

            List<string> collectionPatterns = new List<string>();
            foreach (Tag collection in selectedCollections)
            {
                string pattern = collection.Label;
                collectionPatterns.Add(pattern);
                if (collection.Children.Count > 0)
                {
                    pattern += "/";
                    collectionPatterns.Add(pattern);
                }
            }

            _libraryModel.CurrentViewFilter.SetCollections(collectionPatterns);
        }

        /// <summary>
        /// When the tree's Tags change while collections are selected, the patterns are rebuilt
        /// without resetting the other filter settings.
        /// </summary>
        void OnTagEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TagEditorModel.Tags) && _tagEditorModel.FilterSelectionModel.SelectedItems.Count > 0)
            {
                UpdateFilterFromSelection(hasSelectionChanged: false);
            }
        }

        private void OnTagEditorSelectionChanged(object sender, EventArgs e)
        {
            UpdateFilterFromSelection(hasSelectionChanged: true);
        }

        /// <summary>
        /// Any HoverRecord change restarts the highlight timer instead of highlighting at once.
        /// </summary>
        public void OnLibraryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IMediaLibraryModel.HoverRecord))
            {
                this.TriggerHighlightTagChange(_libraryModel.HoverRecord);
            }
        }

        public void ClearSelection()
        {
            _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
        }

        /// <summary>
        /// Rebuilds the tree selection from the filter's collections patterns, starting from
        /// SelectExact with nothing selected, and leaves it empty when that pattern group is
        /// disabled. The not-tagged pattern is tested before the wildcard check because it contains
        /// '*' itself. Any other wildcard replaces the mode with CheckAny and stops. An exact
        /// pattern with no matching tag stops the loop and selects the sample project bins.
        /// </summary>
        public void UpdateSelectionFromFilter()
        {
            IEnumerable<string> namedPatterns = _libraryModel.CurrentViewFilter.GetNamedPatterns("collections:");
            _tagEditorModel.CheckMode = TagCheckMode.SelectExact;
            _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
            if (!_libraryModel.CurrentViewFilter.GetNamedPatternEnabled("collections:"))
            {
                return;
            }
            bool bFoundMissingCollection = false;
            foreach (string pattern in namedPatterns)
            {

                if (pattern == _notTaggedPattern)
                {
                    _tagEditorModel.CheckMode |= TagCheckMode.SelectNonTagged;
                    continue;
                }
                //if the filter contains a wildcard we skip the individual matching and go with GetTagReferenceMap
                if (pattern.Contains('*'))
                {
                    _tagEditorModel.CheckMode = TagCheckMode.CheckAny;
                    _tagEditorModel.FilterSelectionModel.ClearSelectedItems(true);
                    break;
                }

                _tagEditorModel.CheckMode |= TagCheckMode.SelectExact;
                if (_tagEditorModel.FilterSelectTag(AssetFilter.ExtractExactPattern(SearchQualifierFlags.Collection, pattern)))
                {
                    continue;
                }
                else
                {
                    bFoundMissingCollection = true;
                    break;
                }
            }
            if (bFoundMissingCollection)
            {
                this._richLibModel.SelectProjectBinsSample();
            }
        }

        /// <summary>
        /// recordId is not read here; the tick reads HoverRecord when it fires.
        /// </summary>
        void TriggerHighlightTagChange(uint recordId)
        {
            if (_highlightTimer == null)
            {
                _highlightTimer = new DispatcherTimer();
                _highlightTimer.Tick += OnHighlightTimerTick;
                _highlightTimer.Interval = TimeSpan.FromMilliseconds(250);
            }

            _highlightTimer.Start();
        }

        /// <summary>
        /// Clears every highlight, then highlights each collection of the hovered record when it is
        /// valid and resolves to an object. Stopping the timer makes each Start a single delayed
        /// update.
        /// </summary>
        private void OnHighlightTimerTick(object sender, EventArgs e)
        {
            this.ClearTagHighlights();

            if (_libraryModel.HoverRecord != DbRecord.InvalidId)
            {
                IDbObject dbObject = _libraryModel.GetDbObject(_libraryModel.HoverRecord);
                if (dbObject != null)
                {
                    IEnumerable<string> collections = dbObject.Record.GetSystemTags(SystemTagsClass.Collection);

                    foreach (string collection in collections)
                    {
                        _tagEditorModel.HighlightTag.Execute(collection);
                    }
                }
            }

            _highlightTimer.Stop();
        }

        /// <summary>
        /// The loop runs over a copy, so if UnhighlightTag removes entries from HighlightedTags,
        /// the live collection is not changed while it is being enumerated.
        /// </summary>
        private void ClearTagHighlights()
        {
            List<string> tempTagList = new List<string>();

            foreach (string tag in _tagEditorModel.HighlightedTags)
            {
                tempTagList.Add(tag);
            }

            foreach (string tag in tempTagList)
            {
                _tagEditorModel.UnhighlightTag.Execute(tag);
            }
        }

        /// <summary>
        /// Every change in the browser selection puts the editor's tag creation mode back to
        /// Create.
        /// </summary>
        public void OnBrowserSelectionChanged(object sender, BrowserSelectionChangedEventArgs e)
        {
            _tagEditorModel.TagCreationInfo = TagCreationInfo.Create;
        }

        /// <summary>
        /// The tag class comes from the sending editor's SystemTagClassId, and the new tag is
        /// applied to all selected library items.
        /// </summary>
        public void OnAddTagExecuted(object sender, AddTagEventArgs e)
        {
            TagEditorModel tagEditorModel = sender as TagEditorModel;

            List<string> tags = new List<string>();
            tags.Add(e.TagName);

            _libraryModel.AddTagsToSelectedItems(tagEditorModel.SystemTagClassId, tags);
        }

        /// <summary>
        /// After tags are deleted, the view moves to the sample project bins.
        /// </summary>
        void OnDeleteTagsExecuted(object sender, DeleteTagsEventArgs e)
        {
            if (_richLibModel != null)
            {
                _richLibModel.SelectProjectBinsSample();
            }
        }
        #endregion

        #region Common methods
        /// <summary>
        /// Turns off the model's apply flags before the dialog is bound to it. On OK, the entered
        /// name is created as a tag through AddTag and returned, so the caller applies it to media
        /// itself; cancel returns null. Owner and position are set by hand from windowPos.
        /// </summary>
        public static string CreateNewCollectionDialog(string dlgTitle, TagEditorModel model, Point windowPos, string collectionPrefix)
        {
            model.IsApplyTag = false;
            model.IsApplyToMediaEnabled = false;

            TagNameWindow dlg = new TagNameWindow(StringTranslator.GetString("tagNameWindowNewCollectionString"));

            dlg.Title = dlgTitle;
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.Manual;
            dlg.Left = windowPos.X;
            dlg.Top = windowPos.Y;
            dlg.TagPrefix = collectionPrefix;

            // pass model to dialog
            dlg.DataContext = model;

            if (dlg.ShowDialog() != true)
            {
                return null;
            }

            // create the new collection tag
            model.AddTag.Execute(dlg.Text);

            return dlg.Text;
        }

        /// <summary>
        /// The title is the tag name, a space, then the translated confirmation text. Only an
        /// explicit true result from ShowDialog counts as confirmation; false or null both return
        /// false.
        /// </summary>
        public static bool CreateMergeConfirmationCollectionDialog(string tagName, Point windowPos)
        {
            TagMergeConfirmationWindow dlg = new TagMergeConfirmationWindow();

            dlg.Title = tagName + " " + StringTranslator.GetString("tagMergeConfirmation");
            dlg.Owner = Application.Current.MainWindow;
            dlg.WindowStartupLocation = WindowStartupLocation.Manual;
            dlg.Left = windowPos.X;
            dlg.Top = windowPos.Y;


            if (dlg.ShowDialog() != true)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
