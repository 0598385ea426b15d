namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Braveren.AppFramework;
    using Braveren.RenroTia.Api;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.AppFramework.WPF;

    /// <summary>
    /// Maintains a list of filter presets.
    /// </summary>
    /// <remarks>
    /// Filter presets have been implemented as user settings.
    /// The persisted settings are as follows:
    ///    FilterPresets2 - a semicolon-separated list of preset names, sorted in the order the presets should be displayed.
    ///                     When a user saves presets, the list will be in a sorted order.  This is the master list of the
    ///                     presets saved to settings.
    ///    Preset_<preset name> - a group of settings that defines a preset.  The format of these groups is defined in
    ///                     ViewFilterPresetInfo.WriteToSettings() and ViewFilterPresetInfo.ReadFromSettings.
    /// Methods whose names end with "ToSettings" modify the persisted settings.
    /// </remarks>
    class ViewFilterPresets
    {
        /// <summary>
        /// Guards the preset dictionary and sorted collection together; it is static, so every
        /// instance of this class shares it.
        /// </summary>
        static object _filterPresetsLock = new object();

        /// <summary>
        /// Dictionary of preset information.  Key is the preset name.
        /// </summary>
        Dictionary<string, ViewFilterPresetInfo> _filterPresets = new Dictionary<string, ViewFilterPresetInfo>();

        /// <summary>
        /// Collection of preset information sorted by the order that the presets should be displayed.
        /// </summary>
        ObservableCollection<ViewFilterPresetInfo> _filterPresetsSorted = new ObservableCollection<ViewFilterPresetInfo>();

        /// <summary>
        /// Currently-selected preset.
        /// </summary>
        ViewFilterPresetInfo _currentPresetInfo;

        /// <summary>
        /// Settings store used for every read and write below; obtained once at construction.
        /// </summary>
        ISettings _settings;

        // constructors
        public ViewFilterPresets()
        {
            // Resolved once here, so every later read and write goes to the same settings
            // instance.
            _settings = PublicInterface.Get<ISettings>();
        }

        // properties
        /// <summary>
        /// Gets or sets the current filter preset info.
        /// </summary>
        /// <value>The current preset.</value>
        public ViewFilterPresetInfo CurrentPreset
        {
            get { return _currentPresetInfo; }
            set
            {
                // Assigning the same instance again is a no-op; nothing else happens on change, so
                // no notification is raised.
                if (_currentPresetInfo != value)
                {
                    _currentPresetInfo = value;
                }
            }
        }

        /// <summary>
        /// Gets the collection of filter presets.
        /// </summary>
        public ObservableCollection<ViewFilterPresetInfo> SortedPresets
        {
            get { return _filterPresetsSorted; }
        }

        /// <summary>
        /// Write a message to the Settings tracing logger.
        /// </summary>
        /// <param name="msg">The message.</param>
        private void TracelnSettings(string msg)
        {
            Dbg.TracelnSettings(this, "ViewFilterPresets." + msg);
        }

        /// <summary>
        /// Initialize the filter preset information from user settings.
        /// </summary>
        /// <param name="settingsCategory">User's settings subcategory.</param>
        /// <returns>Name of the preset that was active when preferences were last saved.</returns>
        /// <remarks>
        /// Create the objects that wrap up the information about each persisted filter preset.
        /// </remarks>
        public string ReadFromSettings(string settingsCategory)
        {
            TracelnSettings("ReadFromSettings()");

            // read the semicolon separate lists of filter preset names, etc. from preferences
            String filterPresetNames = _settings.ReadSettingString(settingsCategory, "FilterPresets2", "");
            // These four lists run parallel to FilterPresets2 by position: entry i of each belongs
            // to preset i.
            String filterPresetLabels = _settings.ReadSettingString(settingsCategory, "FilterPresetLabels", "");
            String filterPresetIcons = _settings.ReadSettingString(settingsCategory, "FilterPresetIcons", "");
            String filterPresetCategories = _settings.ReadSettingString(settingsCategory, "FilterPresetCategories", "");
            String filterPresetPins = _settings.ReadSettingString(settingsCategory, "FilterPresetPins", "");

            // see http://www.codeproject.com/Articles/6394/String-split-function-returning-empty-elements
            String[] presetNames = filterPresetNames.Split(';');
            String[] presetLabels = filterPresetLabels.Split(';');
            String[] presetIcons = filterPresetIcons.Split(';');
            String[] presetCategories = filterPresetCategories.Split(';');
            String[] presetPins = filterPresetPins.Split(';');

            // Split always returns at least one element, so this early return is never taken.
            if (presetNames.Length == 0)
            {
                return "Default";
            }
            // Cleared before rebuilding so no preset object from a previous preference set stays
            // current.
            _currentPresetInfo = null; // Need to reset to null, when Preference is switched.

            // read the information about each filter preset
            lock(_filterPresetsLock)
            {
                // Remove all presets.
                _filterPresets.Clear();
                _filterPresetsSorted.Clear();

                // Index positions follow the raw split, including empty names, so the parallel
                // lists stay aligned even when a name is skipped.
                for (int index = 0; index < presetNames.Length; index++)
                {
                    bool tabPinned;
                    // A missing or unparsable pin entry leaves tabPinned false; TryParse also
                    // accepts null.
                    bool.TryParse(index < presetPins.Length ? presetPins[index] : null, out tabPinned);
                    // Empty names come from an empty setting or from doubled or trailing
                    // semicolons and are dropped.
                    if (!String.IsNullOrEmpty(presetNames[index]))
                    {
                        AssetFilter filter = new AssetFilter();
                        filter.ReadFromSettings(settingsCategory, presetNames[index]);
                        ViewSettings viewOptions = new ViewSettings();
                        viewOptions.ReadFromSettings(settingsCategory, presetNames[index]);
                        ViewFilterPresetInfo viewFilterPresetInfo = new ViewFilterPresetInfo(presetNames[index], filter, viewOptions, null, DbRecord.InvalidId,
                            index < presetLabels.Length ? presetLabels[index] : null,
                            index < presetIcons.Length ? presetIcons[index] : null,
                            index < presetCategories.Length ? presetCategories[index] : null, tabPinned); // Label, Icon and Category might be a null string. Need to handle it in XAML binding.
                        viewFilterPresetInfo.ReadSelectionFromSettings(settingsCategory);
                        // Dictionary.Add throws on a duplicate name, so a name listed twice in
                        // FilterPresets2 aborts the read part way.
                        _filterPresets.Add(presetNames[index], viewFilterPresetInfo);
                        // Sorted order is the order of FilterPresets2, which is the display order.
                        _filterPresetsSorted.Add(viewFilterPresetInfo);
                    }
                }
            }

            // the current filter information is always read, but it may be updated when the
            // preference file is loaded via the command line.
            String activePreset = _settings.ReadSettingString(settingsCategory, "ActiveFilterPreset", "Default");
            // Falls back to "Default" when no active preset was ever saved; the name is returned
            // even if no such preset was read.
            return activePreset;
        }

        /// <summary>
        /// Saves the filter preset information to user settings.
        /// </summary>
        /// <param name="settingsCategory">User's settings subcategory.</param>
        /// <param name="libModel">Media Library Model</param>
        /// <remarks>
        /// Writes the per-preset information and then updates the master list of preset names.  
        /// 
        /// The View and Filter settings for all presets are updated, since this occurs only
        /// when a preference file is saved.  Unfortunately, there is no way of knowing if those
        /// settings changed. That knowledge would make the implementation better.
        /// 
        /// Selections are persisted only when a preset gets unloaded:
        ///    - switching from one preset to another, 
        ///    - restarting this app or opening a different preferences file.
        /// </remarks>
        public void SaveToSettings(string settingsCategory, MediaLibraryModel libModel)
        {
            TracelnSettings("SaveToSettings()");
            // Without a current preset nothing is written, not even the name list.
            if (_currentPresetInfo == null)
            {
                TracelnSettings("  no current preset");
                return;
            }

            // Update the current filter preset's View/Filter information
            SaveCurrentViewAndFilterToPreset(_currentPresetInfo.Name, libModel);

            // Update the current filter preset's Selection and ActiveItem
            SaveCurrentSelectionToPreset(_currentPresetInfo.Name, libModel);

            // Both the name list and each preset group are written under the lock so they describe
            // the same set of presets.
            lock(_filterPresetsLock)
            {
                // validate that each preset in the dictionary is also in the sorted collection.
                foreach (ViewFilterPresetInfo info in _filterPresets.Values)
                {
                    // Diagnostic only: a mismatch is traced, not repaired.
                    if ((_filterPresetsSorted.Contains(info) == false))
                        TracelnSettings(String.Format("  _filterPresets ({0}) not in _filterPresetsSorted!", info.Name));
                }

                // Make a semicolon-separated list of the filter presets.  It is easier to "chamge the names" of pre-ordered presets
                // than to try to re-order the in-order presets.  
                string filterPresetNames = String.Join(";", new List<ViewFilterPresetInfo>(_filterPresetsSorted).ConvertAll(
                    delegate(ViewFilterPresetInfo preset) { return preset.Name; }).ToArray());

                // The order written here is the display order read back by ReadFromSettings.
                _settings.WriteSettingString(settingsCategory, "FilterPresets2", filterPresetNames);

                // Each filter preset has a group of settings to persist the filter and view information.
                foreach (KeyValuePair<string, ViewFilterPresetInfo> preset in _filterPresets)
                {
                    // Only presets marked dirty are written; clean ones keep their stored groups.
                    SavePresetToSettings(preset.Value, settingsCategory);
                }
            }
            // save the preset so it can be reloaded when the preset file is loaded
            SaveActiveFilterPresetToSettings(settingsCategory);
        }

        /// <summary>
        /// Saves the labels, icons, categories and pin states of the filter presets to user settings.
        /// </summary>
        /// <param name="settingsCategory">User's settings subcategory.</param>
        public void SaveLabelsToSettings(string settingsCategory)
        {
            TracelnSettings("SaveLabelsToSettings()");
            // Like SaveToSettings, nothing is written while no preset is current.
            if (_currentPresetInfo == null)
            {
                TracelnSettings("  no current preset");
                return;
            }

            lock (_filterPresetsLock)
            {
                // Each list is built in sorted order so entry i matches entry i of FilterPresets2.
                // A semicolon inside a label would shift every later entry on reading.
                String filterPresetLabels = String.Join(";", new List<ViewFilterPresetInfo>(_filterPresetsSorted).ConvertAll(
                    delegate(ViewFilterPresetInfo preset) { return preset.Label; }).ToArray());
                _settings.WriteSettingString(settingsCategory, "FilterPresetLabels", filterPresetLabels);

                String filterPresetIcons = String.Join(";", new List<ViewFilterPresetInfo>(_filterPresetsSorted).ConvertAll(
                    delegate(ViewFilterPresetInfo preset) { return preset.IconGeometryResourceKey; }).ToArray());
                _settings.WriteSettingString(settingsCategory, "FilterPresetIcons", filterPresetIcons);

                String filterPresetCategories = String.Join(";", new List<ViewFilterPresetInfo>(_filterPresetsSorted).ConvertAll(
                    delegate(ViewFilterPresetInfo preset) { return preset.Category; }).ToArray());
                _settings.WriteSettingString(settingsCategory, "FilterPresetCategories", filterPresetCategories);

                // Written with bool.ToString ("True"/"False"), which bool.TryParse reads back.
                String filterPresetPins = String.Join(";", new List<ViewFilterPresetInfo>(_filterPresetsSorted).ConvertAll(
                    delegate(ViewFilterPresetInfo preset) { return preset.IsTabPinned.ToString(); }).ToArray());
                _settings.WriteSettingString(settingsCategory, "FilterPresetPins", filterPresetPins);
            }
        }

        /// <summary>
        /// Update the preset's filter and view information.
        /// </summary>
        /// <param name="presetName">name of preset to update</param>
        /// <param name="libModel">MediaLibraryModel to gather filter and view settings from</param>
        public void SaveCurrentViewAndFilterToPreset(String presetName, MediaLibraryModel libModel)
        {
            // An empty name maps to "Default", the same fallback ReadFromSettings uses.
            if (string.IsNullOrEmpty(presetName)) presetName = "Default";
            var desktop = PublicInterface.Get<IDesktop>();
            // Only on the first launch and only for "Default": the media type mask of the live
            // filter is emptied before being copied.
            if (desktop.IsFirstLaunch && presetName == "Default")
            {
                // Intended to reset unnecessary checkboxes on the filter panel when the user first launches the NG.
                ((HashSet<uint>)libModel.CurrentViewFilter.MediaTypeMask).Clear();
            }
            // save the filter and view information
            AssetFilter filter = new AssetFilter();
            // The preset keeps its own copy, so later changes to the live filter do not alter it.
            filter.CopyFrom(libModel.CurrentViewFilter);

            ViewSettings viewSettings = new ViewSettings(libModel.ItemDisplay, libModel.ItemDisplayOptions,
                libModel.SortKey, libModel.SortOrder, libModel.GroupKey, libModel.GroupOrder, libModel.MediaSortKey,
                libModel.ProjectsSortKey, libModel.ProjectBinsSortKey, libModel.CollectionsSortKey, libModel.ProjectsGroupKey, libModel.MediaGroupKey, libModel.CollectionsGroupKey,
                libModel.ContentSortKey,
                libModel.PhotosGroupKey,
                libModel.VideoGroupKey,
                libModel.AudioGroupKey,
                libModel.StudioMovieProjectsGroupKey,
                libModel.StudioDiscProjectsGroupKey,
                libModel.StudioProjectPackagesGroupKey,
                libModel.PhotoSortKey,
                libModel.VideoSortKey,
                libModel.AudioSortKey,
                libModel.StudioMovieProjectSortKey,
                libModel.StudioDiscProjectSortKey,
                libModel.StudioProjectPackageSortKey,
                libModel.MissingMediaGroupKey,
                libModel.MissingMediaSortKey,
                libModel.AllMediaGroupKey,
                libModel.AllMediaSortKey,
                libModel.ProjectBinGroupKey,
                libModel.ContentGroupKey);
                
            // Creates the preset if missing, otherwise replaces its filter and view.
            SaveViewAndFilterToPreset(presetName, viewSettings, filter);
        }

        private void SaveViewAndFilterToPreset(String presetName, ViewSettings view, IAssetFilter filter)
        {
            // The lookup runs outside the lock; only the insertion is locked.
            ViewFilterPresetInfo preset = null;
            if (!_filterPresets.TryGetValue(presetName, out preset))
            {
                // create a new preset instance
                preset = new ViewFilterPresetInfo(presetName, filter, view, null, DbRecord.InvalidId);
                lock(_filterPresetsLock)
                {
                    // Add throws if the name was inserted between the lookup and here.
                    _filterPresets.Add(presetName, preset);
                    // New presets are appended at the end of the display order.
                    _filterPresetsSorted.Add(preset);
                }
            }
            else
            {
                // preset info already exists; update the filter and view information
                preset.Filter = filter;  
                preset.View = view;
            }
        }

        /// <summary>
        /// Updates the preset's selection records and the selection's active item.
        /// </summary>
        /// <param name="presetName">Name of preset to associate the selection with.</param>
        /// <param name="libModel">MediaLibraryModel to gather selection information from</param>
        public void SaveCurrentSelectionToPreset(String presetName, MediaLibraryModel libModel)
        {
            // Same "Default" fallback as SaveCurrentViewAndFilterToPreset, so both write to one
            // preset.
            if (string.IsNullOrEmpty(presetName)) presetName = "Default";
            // save the selection information
            ViewFilterPresetInfo preset = null;
            // A preset made here has no filter or view until SaveCurrentViewAndFilterToPreset
            // fills them; callers run that first.
            if (!_filterPresets.TryGetValue(presetName, out preset))
            {
                // create a new preset instance
                preset = new ViewFilterPresetInfo(presetName, null, null, 
                    new List<uint>(libModel.SelectedRecords),
                    libModel.SelectionModel.ActiveItem);
                lock(_filterPresetsLock)
                {
                    _filterPresets.Add(presetName, preset);
                    _filterPresetsSorted.Add(preset);
                }
            }
            else
            {
                // preset info already exists; update the selection information
                preset.Selection = new List<uint>(libModel.SelectedRecords);
                // Selection is copied into a new list so the preset does not follow later
                // selection changes.
                preset.ActiveItem = libModel.SelectionModel.ActiveItem;
            }
        }

        /// <summary>
        /// Saves the preset information to user settings.
        /// </summary>
        /// <param name="preset">The preset information object.</param>
        /// <param name="settingsCategory">User's settings subcategory.</param>
        private void SavePresetToSettings(ViewFilterPresetInfo preset, string settingsCategory)
        {
            // Skipping clean presets avoids rewriting groups that have not changed since the last
            // write.
            if (preset.IsDirty)
            {
                preset.WriteToSettings(settingsCategory);
                preset.MarkClean();
            }
        }

        /// <summary>
        /// Saves the name of the active filter preset to user settings
        /// </summary>
        /// <param name="settingsCategory">User's settings subcategory.</param>
        public void SaveActiveFilterPresetToSettings(string settingsCategory)
        {
            // Requires a current preset; with none this throws.
            _settings.WriteSettingString(settingsCategory, "ActiveFilterPreset", _currentPresetInfo.Name);
        }

        /// <summary>
        /// Save current preset to settings.
        /// </summary>
        /// <param name="settingsCategory">The settings category.</param>
        /// <param name="libModel">The lib model.</param>
        internal void SaveCurrentPresetToSettings(string settingsCategory, MediaLibraryModel libModel)
        {
            // first update the current preset
            SaveCurrentViewAndFilterToPreset(_currentPresetInfo.Name, libModel);

            // persist the information about the current preset
            SavePresetToSettings(_currentPresetInfo, settingsCategory);
        }

        /// <summary>
        /// Switches the current preset to another preset.
        /// </summary>
        /// <param name="presetName">Preset to switch to.</param>
        /// <param name="libModel">MediaLibraryModel to gather filter and preset information from</param>
        /// <param name="presetChanged">True if a different preset was selected</param>
        /// <param name="haveTargetPreset">True if the preset to switch to already existed</param>
        /// <remarks>
        /// Update the current preset's View, Filter and Selection information.  
        /// 
        /// Then create the target preset if it doesn't exist yet.
        /// </remarks>
        public void SwitchToPreset(string presetName, MediaLibraryModel libModel, out bool presetChanged, out bool haveTargetPreset)
        {
            // A null current preset counts as a change, so the first switch always runs.
            presetChanged = (_currentPresetInfo == null || presetName != _currentPresetInfo.Name);
            // Checked before any saving, because the saves below can create the target preset.
            haveTargetPreset = PresetExists(presetName);
            if (presetChanged)
            {
                // The outgoing preset is saved first so its state is kept before the library shows
                // the new one.
                if (_currentPresetInfo != null)
                {
                    // Update the current filter preset's View/Filter information
                    SaveCurrentViewAndFilterToPreset(_currentPresetInfo.Name, libModel);

                    // Update the current filter preset's Selection and ActiveItem
                    SaveCurrentSelectionToPreset(_currentPresetInfo.Name, libModel);
                }

                // create this new preset if it doesn't exist already
                if (!haveTargetPreset)
                {
                    // create a new preset from the current library View / Filter (settings)
                    SaveCurrentViewAndFilterToPreset(presetName, libModel);

                    // create a new preset from the current library selection
                    SaveCurrentSelectionToPreset(presetName, libModel);
                }
            }
        }
        /// <summary>
        /// Checks whether a preset with a given name exists.
        /// </summary>
        /// <param name="presetName">Name of the preset</param>
        /// <returns>true if the preset exists; false otherwise.</returns>
        public bool PresetExists(string presetName)
        {
            // Null or empty names are reported as missing rather than passed to the dictionary,
            // which throws on null.
            if (String.IsNullOrEmpty(presetName))
                return false;

            return _filterPresets.ContainsKey(presetName);
        }

        /// <summary>
        /// Get the filter preset info with the given name.
        /// </summary>
        /// <param name="presetName">name of preset to retrieve</param>
        /// <returns>if found, the filter preset info; otherwise null</returns>
        public ViewFilterPresetInfo PresetByName(string presetName)
        {
            ViewFilterPresetInfo info;
            // A null name throws here, unlike in PresetExists.
            if (_filterPresets.TryGetValue(presetName, out info))
            {
                return info;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the preset next to the current preset.
        /// </summary>
        /// <param name="next">True to get the "next" preset, false to get the "previous" preset</param>
        /// <returns>The name of the adjacent preset, or null if there is none.</returns>
        /// <remarks>
        /// Intended for the activity monitor tabs switching.
        /// </remarks>
        public String AdjacentPreset(bool next)
        {
            // The collection is created at construction and never replaced, so the null test never
            // succeeds.
            if (_filterPresetsSorted == null || _filterPresetsSorted.Count == 0)
            {
                return null;
            }
            var presetName = "";
            if (_currentPresetInfo == null)
            {
                if (next)
                {
                    presetName = _filterPresetsSorted[0].Name;
                }
                else
                {
                    presetName = _filterPresetsSorted[_filterPresetsSorted.Count - 1].Name;
                }
            }
            else
            {
                // IndexOf gives -1 if the current preset is not in the list, so "next" then
                // returns the first preset.
                var currentIndex = _filterPresetsSorted.IndexOf(_currentPresetInfo);
                var index = currentIndex + (next? 1: -1);
                // Example with 3 presets: from index 2, next gives 3 and returns null; from 0,
                // previous gives -1 and returns null.
                if (index < 0 || index > _filterPresetsSorted.Count - 1)
                {
                    // Do not wrap around.
                    return null;
                }
                presetName = _filterPresetsSorted[index].Name;
            }
            return presetName;
        }

        /// <summary>
        /// Adds a preset with a given name.
        /// </summary>
        /// <param name="presetName">Preset name to switch to</param>
        /// <param name="libModel">MediaLibraryModel to gather filter and preset information from</param>
        /// <remarks>
        /// Do nothing if the preset exists.
        /// 
        /// Otherwise, add a new preset with the name.  It is 
        /// initialized with the current View & Filter settings.  
        /// 
        /// Note that it does not affect the current preset.
        /// </remarks>
        public void AddPreset(string presetName, MediaLibraryModel libModel)
        {
            // The current preset is not saved or changed by adding.
            if (PresetExists(presetName))
                return;  // no-op 

            // create a new preset from the current library View / Filter (settings)
            SaveCurrentViewAndFilterToPreset(presetName, libModel);

            // create a new preset from the current library selection
            SaveCurrentSelectionToPreset(presetName, libModel);
        }

        /// <summary>
        /// Deletes a preset with a given name.
        /// </summary>
        /// <param name="presetName">Preset name to delete.</param>
        /// <param name="newCurrentPreset">Name of new current preset when the current preset was deleted.</param>
        /// <returns>True when deletion succeeded.</returns>
        /// <remarks>
        /// Do nothing if the name doesn't refer to an existing preset or it is the last preset.
        /// 
        /// Otherwise, remove it from the dictionary.
        /// 
        /// If the deleted preset was the current one, then get the neighbor preset.
        /// </remarks>
        public bool DeletePreset(string presetName, out string newCurrentPreset)
        {
            // Stays null unless the deleted preset was the current one.
            newCurrentPreset = null;

            ViewFilterPresetInfo presetToDelete;
            // The last remaining preset cannot be deleted.
            if (!_filterPresets.TryGetValue(presetName, out presetToDelete) || _filterPresetsSorted.Count == 1)
            {
                return false;  // no-op 
            }

            // locate deleted preset in sorted list; choose next lower item to replace deleted preset.
            // replacement item could become zero.
            // Either (1) the neighbor to the left is the new current preset 
            // or (2) all of the presets after the deleted one moved one position back in the sorted list.
            // Either way, the neighbor preset is the currently-selected one.
            int indexDeleted = _filterPresetsSorted.IndexOf(presetToDelete);
            // Example: deleting index 3 picks index 2; deleting index 0 picks index 0, which after
            // removal is the old index 1.
            int indexReplacement = Math.Max(indexDeleted - 1, 0);

            lock(_filterPresetsLock)
            {
                // Removed from the sorted list first so indexReplacement refers to the shortened
                // list.
                _filterPresetsSorted.RemoveAt(indexDeleted);

                // update selection if the deleted item was the current selection
                if (_currentPresetInfo == presetToDelete)
                {
                    newCurrentPreset = _filterPresetsSorted[indexReplacement].Name;
                    _currentPresetInfo = null;
                }

                // Only memory is changed; the stored settings group and the name list are updated
                // only on the next save.
                _filterPresets.Remove(presetName);
            }
            return true;
        }

        /// <summary>
        /// Locate the named preset with the label.
        /// </summary>
        /// <param name="presetLabel">preset's label</param>
        /// <returns>if found, the preset name, otherwise null</returns>
        public string FindPresetByLabel(string presetLabel)
        {
            lock(_filterPresetsLock)
            {
                foreach (ViewFilterPresetInfo preset in _filterPresets.Values)
                {
                    // The first match in dictionary order wins when labels repeat; a null label
                    // matches a preset whose label is null.
                    if (preset.Label == presetLabel)
                        return preset.Name;
                }
            }

            return null;
        }
    }
}
