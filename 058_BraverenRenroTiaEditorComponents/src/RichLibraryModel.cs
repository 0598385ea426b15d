/*
 * Acts as the library editor. The constructor builds the nested MediaLibraryModel, a tag editor,
 * connectors for tags, collections and project bins, the navigation model, and an optional bar
 * tool. InitFromSettings must then load the options and category trees for a settings category.
 * Presets, filters, project bins and tags all act on the library model's current view filter.
 * Navigating resets the filters, then selects one record. Editors are opened through the desktop
 * service, and Shutdown tears down the navigation, the connectors and the bar tool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The library editor: the library model with its navigation (categories, collections,
    /// project bins, tags) and its presets, published as the program's IRichLibraryModel.
    /// </summary>
    public class RichLibraryModel : EditorModel, IRichLibraryModel
    {
        public event Action OnDeleteSelectItemsEvent;
        public event Action<bool> OnRefreshCompactLibPinnedProperty;

        public RichLibraryModel()
        {
            _libraryModel = new MediaLibraryModel();
            // This captures the dispatcher of the constructing thread, so the model should be
            // built on the UI thread.
            _libraryModel.UiDispatcher = Dispatcher.CurrentDispatcher;
            AddNestedModel(_libraryModel);

            _tagEditorModel = new TagEditorModel();
            _taggingConnector = new LibraryTaggingConnector(_tagEditorModel, _libraryModel, null);
            // Each connector gets its own tag editor, limited to one system tag class.
            _collectionsConnector = new LibraryCollectionsConnector(new TagEditorModel(SystemTagsClass.Collection), this);
            _projectBinsConnector = new LibraryProjectBinsConnector(new TagEditorModel(SystemTagsClass.ProjectBin), this);
            _navigationModel = new NavigationModel(this);

            // The bar tool that a part publishes for each new library (030's smart movie).
            ILibraryBarToolCreator creator = PublicInterface.Get<ILibraryBarToolCreator>();
            if (creator != null)
            {
                // The tool is kept so that Shutdown can remove it again.
                _createdBarTool = creator.NewBarTool(this);
                AddBarTool(_createdBarTool);
            }
        }

        public override string Describe => "RichLibraryModel";

        public MediaLibraryModel LibraryModel
        {
            get { return _libraryModel; }
        }

        IMediaLibraryModel IRichLibraryModel.LibraryModel
        {
            get { return _libraryModel; }
        }

        /// <summary>
        /// This returns the same instance as LibraryModel.
        /// </summary>
        public MediaLibraryModel NestedLibraryModel
        {
            get { return _libraryModel; }
        }

        public NavigationModel NavigationModel
        {
            get { return _navigationModel; }
        }

        public ITagEditorModel TagEditorModel
        {
            get { return _tagEditorModel; }
        }

        /// <summary>
        /// This is true only while InitFromSettings is running.
        /// </summary>
        public bool IsInitializing { get; private set; }

        public bool IsMultiCam { get; set; }

        public bool DisplaySmartMovie { get; set; }

        public IMultiCamEditorView MultiCamView { get; set; }

        public bool OpenEditorOnExecute { get; set; } = true;

        public bool NewProjectButtonVis
        {
            get { return _newProjectButtonVis; }
            set
            {
                // The change notice is raised only when the value actually changes.
                if (_newProjectButtonVis != value)
                {
                    _newProjectButtonVis = value;
                    OnPropertyChanged("NewProjectButtonVis");
                }
            }
        }

        public override bool IsActive
        {
            get { return base.IsActive; }
            set
            {
                base.IsActive = value;
                // The active state is passed down to the library. The event below fires on every
                // set, even when the value has not changed.
                _libraryModel.IsActive = value;
                if (OnRefreshCompactLibPinnedProperty != null)
                {
                    OnRefreshCompactLibPinnedProperty(value);
                }
            }
        }

        public ObservableCollection<ILibraryBarTool> BarTools
        {
            get { return _barTools; }
        }

        public void AddBarTool(ILibraryBarTool tool)
        {
            _barTools.Add(tool);
        }

        public void RemoveBarTool(ILibraryBarTool tool)
        {
            _barTools.Remove(tool);
        }

        /// <summary>
        /// Reads the library's options and presets of that settings category and builds the
        /// navigation's category trees for the active preset.
        /// </summary>
        public void InitFromSettings(string category)
        {
            IsInitializing = true;
            // The category must be set before ReadOptions, so that the options are read from that
            // category.
            _libraryModel.SettingsCategory = category;
            _libraryModel.ReadOptions();
            _navigationModel.CreateCategoryTrees();
            // The navigation is initialised only when a current preset exists after the options
            // are read.
            if (_libraryModel.CurrentViewFilterPreset != null)
            {
                _navigationModel.InitFromSettings(_libraryModel.CurrentViewFilterPreset.Name);
            }
            IsInitializing = false;
        }

        public override bool Shutdown()
        {
            _navigationModel.Shutdown();
            _collectionsConnector.Shutdown();
            _projectBinsConnector.Shutdown();
            _taggingConnector.Shutdown();
            RemoveBarTool(_createdBarTool);
            return base.Shutdown();
        }

        public IModel CreateContextNavigator()
        {
            // Each call creates a new navigator over the same library model.
            return new ContextNavLibraryModel(_libraryModel);
        }

        #region Filters and presets

        /// <summary>
        /// A search text, a date range or a rating limits the view.
        /// </summary>
        public bool HasActiveFilters
        {
            get
            {
                IAssetFilter filter = _libraryModel.CurrentViewFilter;
                // The rating counts only when it can be modified and is above 0. An active scenes
                // view counts as a filter too.
                return !String.IsNullOrEmpty(filter.SearchPattern) || filter.IsDateRangeApplied
                    || (filter.IsRatingModifiable && filter.Rating > 0) || _libraryModel.IsScenesViewActive;
            }
        }

        public void ResetFilters()
        {
            // Only the search filters and the date range are cleared. The scenes view is left as
            // it is, so HasActiveFilters can still be true afterwards.
            _libraryModel.CurrentViewFilter.ClearSearchFilters();
            _libraryModel.IsDateRangeFilterApplied = false;
        }

        public string ActivePresetName
        {
            get { return _libraryModel.CurrentViewFilterPreset == null ? null : _libraryModel.CurrentViewFilterPreset.Name; }
        }

        /// <summary>
        /// Adds a preset under a new unique name and returns that name.
        /// </summary>
        public string AddNewPreset()
        {
            // A new GUID string serves as the name, so it cannot clash with an existing preset.
            string presetName = Guid.NewGuid().ToString();
            _libraryModel.AddViewFilterPreset(presetName);
            return presetName;
        }

        /// <summary>
        /// Adds a preset, makes it the active one and sets its filter from the category (none:
        /// the filter stays as it is). Returns the preset's name.
        /// </summary>
        public string AddAndActivateNewPreset(NavigationModel.GroupCategory category)
        {
            string presetName = AddNewPreset();
            // The preset is activated before the category filter is applied, so the filter lands
            // on the new preset. The return value is ignored because the name was added just
            // before.
            ActivatePreset(presetName);
            if (category != NavigationModel.GroupCategory.None)
            {
                _navigationModel.InitFilterFromCategory(category);
            }
            return presetName;
        }

        public bool PresetExists(string presetName)
        {
            return _libraryModel.PresetExists(presetName);
        }

        public bool ActivatePreset(string presetName)
        {
            // For an unknown name, nothing changes and the method returns false.
            if (!PresetExists(presetName))
            {
                return false;
            }
            _libraryModel.SwitchViewFilterPreset(presetName);
            return true;
        }

        /// <summary>
        /// Activates the preset and sets its filter, label and icon from the custom filter.
        /// </summary>
        public bool ActivatePreset(string presetName, CustomFilterDescription filter)
        {
            if (!ActivatePreset(presetName))
            {
                return false;
            }
            // The filter is set only after the switch, so it goes to the preset that was just
            // activated.
            GroupDbHelper.InitFilterFromDescription(_libraryModel, filter);
            if (filter.UiHints != null)
            {
                _libraryModel.SetCurrentViewFilterPreset(filter.UiHints.Label, filter.UiHints.IconGeometryResourceKey);
            }
            return true;
        }

        #endregion

        #region Collections, project bins and tags

        public bool SelectProjectBinsSample()
        {
            return _projectBinsConnector.SelectProjectBinsSample();
        }

        /// <summary>
        /// Shows the project bin of that name.
        /// </summary>
        public bool SelectProjectBin(string tagName)
        {
            if (String.IsNullOrEmpty(tagName))
            {
                return false;
            }
            // The project-bin filter is replaced with this single bin.
            _libraryModel.CurrentViewFilter.SetProjectBins(new List<string> { tagName });
            return true;
        }

        /// <summary>
        /// Shows the project bin at that place in the list of project bins.
        /// </summary>
        public bool SelectProjectBin(int index)
        {
            // The index refers to the current order of the system project-bin tags. An
            // out-of-range index returns false before any filter is touched.
            List<string> projectBins = PublicInterface.Get<IAssetDbQuery>().GetSystemTags(SystemTagsClass.ProjectBin).ToList();
            return index >= 0 && index < projectBins.Count && SelectProjectBin(projectBins[index]);
        }

        public bool SelectTag(string tagName)
        {
            if (String.IsNullOrEmpty(tagName))
            {
                return false;
            }
            // The tag filter is replaced with this single tag, matched in Any mode.
            _libraryModel.CurrentViewFilter.SetTags(new List<string> { tagName }, TagFilterMode.Any);
            return true;
        }

        public void SelectAllCollections()
        {
            _collectionsConnector.ClearSelection();
        }

        public void SelectAllProjectBins()
        {
            _projectBinsConnector.ClearSelection();
        }

        public void UpdateCollectionsFilterFromSelection()
        {
            _collectionsConnector.UpdateFilterFromSelection(true);
        }

        public void UpdateProjectBinsFilterFromSelection()
        {
            _projectBinsConnector.UpdateFilterFromSelection(true);
        }

        /// <summary>
        /// Takes the selected items out of the collection the view shows.
        /// </summary>
        public void RemoveSelectedItemsFromActiveCollections()
        {
            // Only the first collection of the filter is used. With none, nothing is removed.
            string collectionName = _libraryModel.CurrentViewFilter.GetFirstCollectionName();
            if (!String.IsNullOrEmpty(collectionName))
            {
                _libraryModel.RemoveTagsFromSelectedItems(SystemTagsClass.Collection, new List<string> { collectionName });
            }
        }

        public bool AddUnPackItemsToProjectBin(IList<string> UnPackItemPaths, string ProjectName)
        {
            // The files are imported with the project name as their project-bin tag, and the
            // import's result is returned.
            return _libraryModel.DoMediaImport(ProjectName, SystemTagsClass.ProjectBin, UnPackItemPaths.ToList());
        }

        public void AddFilesToProjectBin(IList<string> FileList, string tagName)
        {
            // This is the same import as above, but the result is discarded.
            _libraryModel.DoMediaImport(tagName, SystemTagsClass.ProjectBin, FileList.ToList());
        }

        #endregion

        #region Navigation

        public void NavigateToMediaFile(string fileName)
        {
            NavigateToMediaFile(fileName, MTime.Unassigned);
        }

        /// <summary>
        /// Selects the library's record of that file, with the filters reset so it is shown.
        /// </summary>
        public void NavigateToMediaFile(string fileName, MTime offset)
        {
            uint recordId;
            // Nothing happens when the name is empty or no record matches the file.
            if (!String.IsNullOrEmpty(fileName)
                && PublicInterface.Get<IAssetDbQuery>().FindRecord(new DbFileRecordKeyPattern(fileName), out recordId))
            {
                NavigateToRecord(recordId);
            }
        }

        public void NavigateToDbItem(Guid dbGuid)
        {
            NavigateToDbItem(dbGuid, MTime.Unassigned);
        }

        public void NavigateToDbItem(Guid dbGuid, MTime offset)
        {
            IDbObject dbObject = PublicInterface.Get<IAssetDbQuery>().GetDbObject(dbGuid);
            // Objects without a record are ignored.
            if (dbObject != null && dbObject.Record != null)
            {
                NavigateToRecord(dbObject.Record.Id);
            }
        }

        private void NavigateToRecord(uint recordId)
        {
            // Filters are reset first, so the record is shown before it is selected.
            ResetFilters();
            _libraryModel.SingleSelect(recordId);
        }

        #endregion

        #region Editors

        /// <summary>
        /// A 3D title or an item with an editor of the library's own is handled here; true when
        /// no editor needs to be opened.
        /// </summary>
        public bool ProcessSelectedItemsWithoutEditor()
        {
            IList<IDbObject> selected = _libraryModel.SelectedDbObjects;
            // The library editor is tried only when the selection was not handled as a 3D title.
            return _libraryModel.TryExecute3DTitleItem(new BrowserItemExecuteEventArgs(selected, null))
                || _libraryModel.TryOpenLibraryEditor(selected);
        }

        public void OpenSelectedItemsInEditor()
        {
            OpenItemInEditor(_libraryModel.SelectedDbObjects.ToList());
        }

        public void OpenSelectedItemsInEditor(IEditorModel editorModel)
        {
            OpenItemsInEditor(_libraryModel.SelectedDbObjects.ToList(), editorModel, MTime.Unassigned);
        }

        /// <summary>
        /// Hands the items to the editor and shows it; with no editor, one that edits them is opened.
        /// </summary>
        public void OpenItemsInEditor(List<IDbObject> editedObjects, IEditorModel editorModel, MTime PreviewTime)
        {
            // Without an editor model, a new editor is opened for the items instead.
            if (editorModel == null)
            {
                OpenItemInEditor(editedObjects);
                return;
            }
            // The items are handed over before activation, so the editor shows them when it
            // appears.
            editorModel.objData = new Collection<IDbObject>(editedObjects);
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                desktop.ActivateEditor(editorModel);
            }
        }

        public void OpenItemInEditor(List<IDbObject> editedObjects)
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null && editedObjects != null && editedObjects.Count > 0)
            {
                // A new editor is opened only when there is a desktop and at least one item.
                desktop.OpenNewEditor(new Collection<IDbObject>(editedObjects), null, false, null, false, null);
            }
        }

        /// <summary>
        /// A bundle is unpacked by the editor that opens it.
        /// </summary>
        public void ProcessUnpackBundleInLibrary(IDbObject dbObject)
        {
            if (dbObject != null)
            {
                OpenItemInEditor(new List<IDbObject> { dbObject });
            }
        }

        public void OnDeleteSelectItems()
        {
            if (OnDeleteSelectItemsEvent != null)
            {
                OnDeleteSelectItemsEvent();
            }
        }

        public void OnCanExecuteTabCommandsChanged()
        {
            // This asks WPF to query every command's CanExecute again, so tab commands update
            // their enabled state.
            CommandManager.InvalidateRequerySuggested();
        }

        #endregion

        private MediaLibraryModel _libraryModel;
        private NavigationModel _navigationModel;
        private TagEditorModel _tagEditorModel;
        private LibraryTaggingConnector _taggingConnector;
        private LibraryCollectionsConnector _collectionsConnector;
        private LibraryProjectBinsConnector _projectBinsConnector;
        private ObservableCollection<ILibraryBarTool> _barTools = new ObservableCollection<ILibraryBarTool>();
        private ILibraryBarTool _createdBarTool;
        private bool _newProjectButtonVis;
    }
}
