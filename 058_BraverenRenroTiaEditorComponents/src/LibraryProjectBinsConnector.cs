using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Threading;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Manages the interactions between the tag editor controls and the library model for project bins
	/// </summary>
	public class LibraryProjectBinsConnector
    {
        private IMediaLibraryModel _libraryModel;
        private RichLibraryModel _richLibModel;
        private TagEditorModel _tagEditorModel;
        private DispatcherTimer _highlightTimer;
        private IMediaImportTracker _importTracker;
        private IAssetDbQuery _assetDbQuery;

        /// <summary>
        /// Pattern that UpdateSelectionFromFilter maps to CheckFalse; it is matched by exact string
        /// equality.
        /// </summary>
        string _notTaggedPattern = "not projectbin:*";

        /// Initialize the library model attributes
        public LibraryProjectBinsConnector(TagEditorModel taggingModel, RichLibraryModel richLibModel)
        {
            // initialize the private attributes
            _tagEditorModel = taggingModel;
            _richLibModel = richLibModel;
            _libraryModel = richLibModel.LibraryModel;
			
			// The tag editor shares the library's current view filter object, so changes made
			// through either one are seen by both.
			_tagEditorModel.Filter = _libraryModel.CurrentViewFilter;

            // initialize the tag editor model
            _tagEditorModel.Initialize();
            // Subscribes before the model handlers below, so selection changes during the rest of
            // construction already update the filter.
            IsTrackingSelectionChanges = true;

            ((Model)_tagEditorModel).PropertyChanged += OnTagEditorPropertyChanged;
            _tagEditorModel.AddTagExecuted += OnAddTagExecuted;
            _tagEditorModel.DeleteTagsExecuted += OnDeleteTagsExecuted;

            _tagEditorModel.LibraryModel = _libraryModel;
            _libraryModel.PropertyChanged += OnLibraryPropertyChanged;
            _libraryModel.BrowserSelectionChanged += OnBrowserSelectionChanged;

            // The import tracker is optional; without one, imports do not move the selection.
            _importTracker = PublicInterface.Get<IMediaImportTracker>();
            if (_importTracker != null)
                _importTracker.ImportJobEnded += OnImportJobEnded;

            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();

            // relative priority for item actions must be >110 because Show-in-Finder should appear after Remove From
            ItemAction action = _libraryModel.RegisterDynamicItemAction(_libraryModel.AllAssetTypes, "AddToCollection", "", OnItemCreateAddToProjectBinActions, 111);
            action.IsAvailableInScenesView = true;
        }

        private List<ItemAction> OnItemCreateAddToProjectBinActions(IDbObject dbObject, ItemAction action)
        {
            // Items not owned by the user get no bin actions, except while the sound effects
            // preset is active; a null preset label also lets them through.
            if (!_libraryModel.AreSelectedItemsUserOwned)
            {
                //Workaround for ensuring Sound FX are sorted out on SFX disk
                if (_libraryModel.CurrentViewFilterPresetLabel != null && !_libraryModel.CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("customFilterLabelSoundEffectsString")))
                    return null;
            }

            List<ItemAction> actions = new List<ItemAction>();

            // Purchasable music items get an empty list, not null, so the menu entry is there but
            // has no bin actions.
            if (PurchaseMusicItem.Create(dbObject) != null)
            {
                return actions;
            }

            ItemAction newProjectBinAction = new ItemAction()
            {
                ActionCallback = OnItemNewProjectBinAction,
                Label = StringTranslator.GetString("addToProjectBinString") + "|" + StringTranslator.GetString("createNewProjectBinMenuString")
            };
            actions.Add(newProjectBinAction);

            // fixed list is recent assets. variable list all assets. 
            List<string> projectBinsFixed = new List<string>();
            // add online tags to projectBins
            IEnumerable<string> projectBins = _assetDbQuery.GetRecentlyAddedSystemTags(SystemTagsClass.ProjectBin);
            foreach (string tag in projectBins)
                projectBinsFixed.Add(tag);

            // Counts the recent bins actually offered; the separator is shown only when both
            // groups are non-empty.
            int recentAssets = 0;
            foreach (string projectBin in projectBinsFixed)
            {
                if (CheckAddProjectBinAction(dbObject, projectBin))
                {
                    AddProjectBinAction(projectBin, actions);
                    recentAssets++;
                }
            }

            List<string> projectBinsVar = new List<string>();
            int allAssets = 0;
            // add online tags to projectBins
            projectBins = _assetDbQuery.GetSystemTags(SystemTagsClass.ProjectBin);
            foreach (string tag in projectBins)
            {
                // Contains here is case sensitive, while CheckAddProjectBinAction compares bin
                // names ignoring case.
                if (!projectBinsFixed.Contains(tag))
                {
                    if (CheckAddProjectBinAction(dbObject, tag))
                    {
                        projectBinsVar.Add(tag);
                        allAssets++;
                    }
                }
            }

            if ((recentAssets > 0) && (allAssets > 0))
            {
                ItemAction headerProjectBinAction = new ItemAction()
                {
                    Label = StringTranslator.GetString("addToProjectBinString") + "|--",
                };
                actions.Add(headerProjectBinAction);
            }

            foreach (string projectBin in projectBinsVar)
            {
                AddProjectBinAction(projectBin, actions);
            }

            return actions;
        }

        public bool IsTrackingSelectionChanges
        {
            set
            {
                // Removing before adding keeps exactly one subscription when the property is set
                // to true more than once.
                if (value)
                {
                    _tagEditorModel.FilterSelectionModel.SelectionChanged -= OnTagEditorSelectionChanged;
                    _tagEditorModel.FilterSelectionModel.SelectionChanged += OnTagEditorSelectionChanged;
                }
                else
                {
                    _tagEditorModel.FilterSelectionModel.SelectionChanged -= OnTagEditorSelectionChanged;
                }
            }
        }

        public void Shutdown()
        {
            // Mirrors the constructor subscriptions; the dynamic item action and the highlight
            // timer are not released here.
            IsTrackingSelectionChanges = false;

            ((Model)_tagEditorModel).PropertyChanged -= OnTagEditorPropertyChanged;
            _tagEditorModel.AddTagExecuted -= OnAddTagExecuted;
            _tagEditorModel.DeleteTagsExecuted -= OnDeleteTagsExecuted;

            _libraryModel.PropertyChanged -= OnLibraryPropertyChanged;
            _libraryModel.BrowserSelectionChanged -= OnBrowserSelectionChanged;
            if (_importTracker != null)
            {
                _importTracker.ImportJobEnded -= OnImportJobEnded;
            }
        }

        private List<ItemAction> OnItemCreateNewProjectBinActions(IDbObject dbObject, ItemAction action)
        {
            List<ItemAction> actions = new List<ItemAction>();

            ItemAction newAction = new ItemAction()
            {
                ActionCallback = OnItemNewProjectBinAction,
                Label = StringTranslator.GetString("createNewProjectBinMenuString")
            };
            actions.Add(newAction);
            return actions;
        }

        private void OnItemNewProjectBinAction(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            // The dialog opens at the mouse, moved 10 left and 60 up from the cursor in
            // main-window coordinates, then converted to normalized screen coordinates.
            Point p = Mouse.GetPosition(Application.Current.MainWindow);
            p.Offset(-10.0, -60.0);

            string tagName = CreateNewProjectBinDialog(StringTranslator.GetString("newProjectBinWindowTitleString"), _tagEditorModel, Screen.PointToNormalizedScreen(Application.Current.MainWindow, p), null);
            if (!string.IsNullOrEmpty(tagName))
            {
                OnItemAddToProjectBin(dbObject, tagName, libraryModel);
            }
        }

        private bool CheckAddProjectBinAction(IDbObject dbObject, string projectbin)
        {
            // Existing membership is compared case sensitively; the bin must exist, compared
            // ignoring case.
            if (dbObject.Record.GetSystemTags(SystemTagsClass.ProjectBin).Contains(projectbin))
                return false; // The asset is already tagged

            if (!_assetDbQuery.GetSystemTags(SystemTagsClass.ProjectBin).Contains(projectbin, StringComparer.CurrentCultureIgnoreCase))
                return false; // the project bin is not yet created.

            return true;
        }

        private void AddProjectBinAction(string projectbin, List<ItemAction> actions)
        {
            ItemAction action = new ItemAction()
            {
                Tag = projectbin,
                Label = StringTranslator.GetString("addToProjectBinString") + "|" + projectbin,
                ActionCallback = OnItemAddToProjectBin
            };
            actions.Add(action);
        }

        private void OnItemAddToProjectBin(IDbObject dbObject, object projectbin, IMediaLibraryModel libraryModel)
        {
            List<string> projectbins = new List<string>();
            // Applies to every selected item, not only to dbObject.
            projectbins.Add((string)projectbin);
            libraryModel.AddTagsToSelectedItems(SystemTagsClass.ProjectBin, projectbins);
        }

        private void OnRemoveFromOpenProjectBins(IDbObject dbObject, object tag, IMediaLibraryModel libraryModel)
        {
            List<string> projectbins = new List<string>();
            foreach (Tag selectedTag in _tagEditorModel.FilterSelectionModel.SelectedItems)
                projectbins.Add(selectedTag.FullPath);

            libraryModel.RemoveTagsFromSelectedItems(SystemTagsClass.ProjectBin, projectbins);
        }

        /// <summary>
        /// After an import, get the new state of the db and restore the project bin to the one it was created in
        /// </summary>
        private void OnImportJobEnded(Object sender, ImportJobEndedEventArgs e)
        {
            // The meta data is indexed just after the job is ended.
            Dispatcher dispatcher = Application.Current.Dispatcher;
            // The handler is posted to the UI dispatcher instead of run inline, so it runs after
            // the metadata indexing that follows the job end.
            if (dispatcher != null)
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<object, ImportJobEndedEventArgs, TimeSpan>(OnImportJobEndedSwitchProjectBin),
                    sender, e, TimeSpan.FromMilliseconds(Environment.TickCount));
            }
        }
        private void OnImportJobEndedSwitchProjectBin(Object sender, ImportJobEndedEventArgs e, TimeSpan checkInTimestamp)
        {
            // select the new project bin
            if (e.FilePostMetaData != null && e.FilePostMetaData.Collections != null)
            {
                // Only the first import collection found in the tag editor gets selected; the rest
                // are ignored.
                foreach (string projectBin in e.FilePostMetaData.Collections)
                {
                    Tag tag = _tagEditorModel.FindTag(projectBin);

                    if (tag != null)
                    {
                        _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
                        _tagEditorModel.FilterSelectionModel.AddItem(tag);
                        break;
                    }
                }
            }

            // select the new item in the browser
            _libraryModel.SelectedRecords = e.ImportedRecordIds;
            
            if (_libraryModel.SelectedRecords.Count > 0)
            {
                // Leaves scenes view and clears the current item before single-selecting, so the
                // first imported record becomes current.
                _libraryModel.IsScenesViewActive = false;
                _libraryModel.SelectionModel.HasCurrentItem = false;
                _libraryModel.SingleSelect(_libraryModel.SelectedRecords[0]);
                _libraryModel.SelectionModel.TriggerSelectionChangeEnded();
            }
        }

        /// <summary>
        /// Update the selection when the new tag has been re-loaded from the db
        /// </summary>
        public void UpdateSelectedTag()
        {
            Tag tag = _tagEditorModel.FindTag(JalreVia.ProjectBinSelectTag);

            if (tag != null)
            {
                _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
                _tagEditorModel.FilterSelectionModel.AddItem(tag);
            }
        }

        /// Update the library filter with the new selection
        public void UpdateFilterFromSelection(bool hasSelectionChanged)
        {
			UpdateViewFilter(_tagEditorModel.FilterSelectionModel.SelectedItems, hasSelectionChanged);
			_libraryModel.SaveOptions(LibraryOptionsBlock.Filter);
        }

        // called when the filter has changed because the user has click on a tag
        private void UpdateViewFilter(IList<Tag> selectedProjectBins, bool hasSelectionChanged)
        {
            // An empty selection leaves the current filter unchanged instead of clearing the bin
            // filter.
            if (selectedProjectBins.Count == 0)
            {
                return;
            }

            // The other filter criteria are reset only on a user selection change; Tags reloads
            // keep them and only refresh the bin list.
            if (hasSelectionChanged)
            {
                _libraryModel.CurrentViewFilter.ClearGroupFilters(false);
                _libraryModel.CurrentViewFilter.RequiredStatusFlags = DbRecordStatusFlags.None;
                _libraryModel.CurrentViewFilter.ExcludedStatusFlags = DbRecordStatusFlags.None;
                _libraryModel.CurrentViewFilter.AssetTypeRequiredStatusFlags = null;
                _libraryModel.CurrentViewFilter.AssetTypeExcludedStatusFlags = null;
                _libraryModel.CurrentViewFilter.MediaTypeMask = new AssetTypeSet();

                // set up the grouping
                _libraryModel.GroupKey = _libraryModel.ProjectBinGroupKey;
            }

            List<string> projectBins = new List<string>();
            foreach (Tag tag in selectedProjectBins)
            {
                string projectBin = tag.Label;
                projectBins.Add(projectBin);
                // A bin with children also adds "label/", e.g. "Trip" gives "Trip" and "Trip/" so
                // items in sub bins are matched too.
                if (tag.Children.Count > 0)
                {
                    projectBin += "/";
                    projectBins.Add(projectBin);
                }
            }
            _libraryModel.CurrentViewFilter.SetProjectBins(projectBins);
        }

        // call this when the model properties change
        void OnTagEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
			// After a tag reload the filter is rebuilt only if something is selected, because
			// rebuilding replaces the Tag instances it uses.
			if ((e.PropertyName == "Tags") && (_tagEditorModel.FilterSelectionModel.SelectedItems.Count > 0))
            {
                UpdateFilterFromSelection(false);
            }
        }

        // the view selection changed, update the library filter
        void OnTagEditorSelectionChanged(object sender, EventArgs e)
        {
            UpdateFilterFromSelection(true);
        }

        // call this when the library selection changes
        public void OnLibraryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HoverRecord")
            {
                TriggerHighlightTagChange(_libraryModel.HoverRecord);
            }
        }
       
        /// <summary>
        /// Clear the selection
        /// </summary>
        public void ClearSelection()
        {
            _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
        }

        /// <summary>
        /// Set the selection to the patterns in the filter
        /// </summary>
        public void UpdateSelectionFromFilter()
        {
            IEnumerable<string> patterns = _libraryModel.CurrentViewFilter.GetNamedPatterns("projectbins:");
            _tagEditorModel.CheckMode = TagCheckMode.CheckTrue;
            _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();
            // Cleared first so it holds only the last exact bin that was actually selected.
            JalreVia.ProjectBinSelectTag = string.Empty;
            // When the bin pattern is disabled the selection stays empty with CheckTrue.
            if (!_libraryModel.CurrentViewFilter.GetNamedPatternEnabled("projectbins:"))
            {
                return;
            }
            bool isUnableToSelectPatterns=false;
            foreach (var pattern in patterns)
            {
                if (pattern == _notTaggedPattern)
                {
                    _tagEditorModel.CheckMode |= TagCheckMode.CheckFalse;
                    continue;
                }
                // Any wildcard other than the not-tagged pattern means every bin, so the selection
                // is cleared and no further patterns are read.
                if (pattern.Contains('*'))
                {
                    // we have wild card don't need to do any checking and clear the selection.
                    _tagEditorModel.CheckMode = TagCheckMode.CheckAny;
                    _tagEditorModel.FilterSelectionModel.ClearSelectedItems(true);
                    break;
                }
                else
                {
                    _tagEditorModel.CheckMode |= TagCheckMode.CheckTrue;
                    string tag = AssetFilter.ExtractExactPattern(SearchQualifierFlags.ProjectBin, pattern);
                    // If one bin cannot be selected, the loop stops and the samples bin is
                    // selected instead.
                    if (!_tagEditorModel.FilterSelectTag(tag))
                    {
                        isUnableToSelectPatterns = true;
                        break;
                    }
                    JalreVia.ProjectBinSelectTag = tag;
                }
            }
            if (isUnableToSelectPatterns)
            {
                _richLibModel.SelectProjectBinsSample();
            }
        }

        /// <summary>
        /// Change the highlight
        /// </summary>
        private void TriggerHighlightTagChange(uint recordId)
        {
            // use a timer to prevent the tag highlighting from updating too fast 
            // when the user moves the mouse over and away from many thumbnails quickly
            if (_highlightTimer == null)
            {
                _highlightTimer = new DispatcherTimer();
                _highlightTimer.Tick += OnHighlightTimerTick;
                _highlightTimer.Interval = TimeSpan.FromMilliseconds(250.0);
            }
            // Each hover restarts the 250 ms timer, so highlights change only once the pointer has
            // rested that long.
            _highlightTimer.Start();
        }

        private void OnHighlightTimerTick(object sender, EventArgs e)
        {
            ClearTagHighlights();

            // Highlights are cleared first, so leaving every thumbnail leaves no tag highlighted.
            if (_libraryModel.HoverRecord != DbRecord.InvalidId)
            {
                // update tag highlights
                IDbObject dbObject = _libraryModel.GetDbObject(_libraryModel.HoverRecord);
                if (dbObject != null)
                {
                    IEnumerable<string> tags = dbObject.Record.GetSystemTags(SystemTagsClass.ProjectBin);
                    foreach (var tag in tags)
                    {
                        _tagEditorModel.HighlightTag.Execute(tag);
                    }
                }
            }

            _highlightTimer.Stop();
        }

        private void ClearTagHighlights()
        {
            // loop on a copy to avoid issue on .Net 4.0 (works fine on 3.5)
            List<string> tagsCopy = new List<string>();
            foreach (string tag in _tagEditorModel.HighlightedTags)
                tagsCopy.Add(tag);

            foreach (string tag in tagsCopy)
            {
                _tagEditorModel.UnhighlightTag.Execute(tag);
            }
        }

        public void OnBrowserSelectionChanged(object sender, BrowserSelectionChangedEventArgs e)
        {
            _tagEditorModel.TagCreationInfo = TagCreationInfo.Create;
        }

        /// <summary>
        /// The tag has been added to the db index.
        /// </summary>
        public void OnAddTagExecuted(object sender, AddTagEventArgs e)
        {
            if (_richLibModel != null && _libraryModel != null)
            {
                var newTag = _tagEditorModel.FindTag(e.TagName);
                // A new bin outside the current view leaves filter and selection unchanged.
                if (newTag == null)
                    return; // the project bin is not part of current view

                // add and select the new tag in the view filter
                _richLibModel.AddAndActivateNewPreset(NavigationModel.GroupCategory.None);
                _tagEditorModel.CheckMode = TagCheckMode.CheckTrue;
                _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();

                // mark the current filter info
                _tagEditorModel.CheckMode |= TagCheckMode.CheckTrue;
                _tagEditorModel.FilterSelectionModel.AddItem(newTag);
                // Rebuilds the tag selection from the new preset's filter, which replaces the
                // selection made just above.
                UpdateSelectionFromFilter();
            }
        }

        public bool SelectProjectBinsSample()
        {
            // The samples bin is found through its translated label, so it is not found when that
            // label differs from the bin's name.
            Tag newTag = _tagEditorModel.FindTag(StringTranslator.GetString("createProjectBinSamplesTag"));
            if (newTag == null)
                return false; // the project bin is not part of current view

            _tagEditorModel.CheckMode = TagCheckMode.CheckTrue;
            _tagEditorModel.FilterSelectionModel.SelectedItems.Clear();

            // mark the current filter info
            _tagEditorModel.CheckMode |= TagCheckMode.CheckTrue;
            _tagEditorModel.FilterSelectionModel.AddItem(newTag);
            return true;
        }

        /// <summary>
        /// The tag has been deleted from the db index.
        /// update the project bin if it's the current one.
        /// </summary>
        private void OnDeleteTagsExecuted(object sender, DeleteTagsEventArgs e)
        {
            // After any deletion the view goes to the samples bin, whether or not the deleted bin
            // was selected.
            SelectProjectBinsSample();
        }

        #region static methods

        /// <summary>
        /// Display a modal dialog box to create new tag and return the tag name the user has entered.
        /// </summary>
        /// <param name="dlgTitle">the dialog title</param>
        /// <param name="model">the tag editor model</param>
        /// <param name="windowPos">the dialog window position</param>
        /// <param name="collectionPrefix">text added to the textbox as a prefix</param>
        public static string CreateNewProjectBinDialog(string dlgTitle, TagEditorModel model, Point windowPos, string collectionPrefix)
        {
            model.IsApplyTag = true;
            model.IsApplyToMediaEnabled = false;

            TagNameWindow wnd = new TagNameWindow(StringTranslator.GetString("tagNameWindowNewProjectBinString"));

            wnd.Title = dlgTitle;
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.Manual;
            wnd.Left = windowPos.X;
            wnd.Top = windowPos.Y;
            wnd.TagPrefix = collectionPrefix;

            wnd.DataContext = model;
            bool? dialogResult = wnd.ShowDialog();
            // Cancel or close returns null and adds no tag, though the model flags set above stay
            // changed.
            if (dialogResult != true)
            {
                return null;
            }
            model.AddTag.Execute(wnd.Text);
            // Remembered so UpdateSelectedTag can select the bin once the reloaded tags include
            // it.
            JalreVia.ProjectBinSelectTag = wnd.Text;
            return wnd.Text;
        }

        /// <summary>
        /// Display a modal dialog box to ask a user for a confirmation of the merge.
        /// </summary>
        /// <param name="tagName">the tag name</param>
        /// <param name="windowPos">the dialog window position</param>
        public static bool CreateMergeConfirmationProjectBinDialog(string tagName, Point windowPos)
        {
            TagMergeConfirmationWindow wnd = new TagMergeConfirmationWindow();
            string title = tagName + " " + StringTranslator.GetString("tagMergeConfirmation");
            wnd.Title = title;
            wnd.Owner = Application.Current.MainWindow;
            wnd.WindowStartupLocation = WindowStartupLocation.Manual;
            wnd.Left = windowPos.X;
            wnd.Top = windowPos.Y;
            bool? dialogResult = wnd.ShowDialog();
            if (dialogResult != true)
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
