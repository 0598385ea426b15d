namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Library model with bar tools, tag editor, presets and project bins; also holds a command
    /// sequence so library edits go through the same undo path.
    /// </summary>
    public interface IRichLibraryModel : IEditorModel, ICommandSequenceHolder
    {
        /// <summary>
        /// Gets or sets a value indicating whether the current selection in library is a multi cam clip.
        /// Can't use old mode.
        /// </summary>
        bool IsMultiCam { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to display smart movie and still image items
        /// </summary>
        bool DisplaySmartMovie { get; set; }

        /// <summary>
        /// Performs a delete action on the selected items from the operating system 
        /// as well as from the library.
        /// </summary>
        void OnDeleteSelectItems();

        /// <summary>
        /// Gets or sets the editor view to allow access to an open multi-camera editor view.
        /// </summary>
        IMultiCamEditorView MultiCamView { get; set; }

        /// <summary>
        /// Gets the media library model
        /// </summary>
        IMediaLibraryModel LibraryModel { get; }

        /// <summary>
        /// Gets the tag editor model.
        /// </summary>
        ITagEditorModel TagEditorModel { get; }

        /// <summary>
        /// Indicates whether the model's filtering state
        /// </summary>
        bool HasActiveFilters { get; }

        /// <summary>
        /// Gets a collection of bar tools that represent the
        /// tools that are made available in the media library.
        /// </summary>
        ObservableCollection<ILibraryBarTool> BarTools { get; }

        /// <summary>
        /// Whether to open the editor on double-click
        /// </summary>
        bool OpenEditorOnExecute { get; set; }

        /// <summary>
        /// Creates a new instance of a context navigator model that operates on this model
        /// </summary>
        /// <returns>the model</returns>
        IModel CreateContextNavigator();

        /// <summary>
        /// Opens the selected items in the item's most appropriate editor type
        /// </summary>
        void OpenSelectedItemsInEditor(IEditorModel editorModel);

        /// <summary>
        /// Opens the selected items in the item's most appropriate editor type
        /// </summary>
        void OpenSelectedItemsInEditor();

        /// <summary>
        /// Opens the given items in the item's most appropriate editor type
        /// </summary>
        /// <param name="editedObjects">the objects to edit</param>
        /// <param name="editorModel">the (optional) parent editor</param>
        /// <param name="PreviewTime"> init preview time </param>
        void OpenItemsInEditor(List<IDbObject> editedObjects, IEditorModel editorModel, MTime PreviewTime);

        /// <summary>
        /// Opens the given item in the item's most appropriate editor type
        /// </summary>
        /// <param name="editedObjects">the objects to edit</param>
        void OpenItemInEditor(List<IDbObject> editedObjects);

        /// <summary>
        /// Initializes the model's state from saved settings
        /// </summary>
        /// <param name="category">the category (presets are saved below this level)</param>
        void InitFromSettings(string category);

        /// <summary>
        /// Adds a bar tool to the media library
        /// </summary>
        /// <param name="tool">the tool to add</param>
        void AddBarTool(ILibraryBarTool tool);

        /// <summary>
        /// Removes a bar tool from the media library
        /// </summary>
        /// <param name="tool">the tool</param>
        void RemoveBarTool(ILibraryBarTool tool);

        /// <summary>
        /// Resets all filters to their default state
        /// </summary>
        void ResetFilters();

        /// <summary>
        /// Navigates the library to display the asset with the given filename
        /// </summary>
        /// <param name="fileName">the filename</param>
        void NavigateToMediaFile(string fileName);

        /// <summary>
        /// Navigates the library to display the asset with the given filename
        /// </summary>
        /// <param name="fileName">the filename</param>
        /// <param name="offset">the "IN" point, offset from source start, in MTime</param>
        /// <remarks>
        /// WorkAround Braveren specific, can be removed when the problem will be fixed inside the editor, or we should use the align to a track owner component
        /// </remarks>
        void NavigateToMediaFile(string fileName, MTime offset);

        /// <summary>
        /// Navigates the library to display the asset with the given guid
        /// </summary>
        /// <param name="dbGuid">the database item's guid</param>
        void NavigateToDbItem(Guid dbGuid);

        /// <summary>
        /// Navigates the library to display the asset with the given guid
        /// </summary>
        /// <param name="dbGuid">the database item's guid</param>
        /// <param name="offset">the "IN" point, offset from source start, in MTime</param>
        /// <remarks>
        /// WorkAround Braveren specific, can be removed when the problem will be fixed inside the editor, or we should use the align to a track owner component
        /// </remarks>
        void NavigateToDbItem(Guid dbGuid, MTime offset);

        /// <summary>
        /// Gets the currently active preset, or an empty string
        /// if there is no active preset or if the active settings don't correspond a preset
        /// </summary>
        string ActivePresetName { get; }

        /// <summary>
        /// Adds the current filters as preset with the given name
        /// </summary>
        /// <param name="presetName">the preset name</param>
        /// <returns>null if preset was created, error message otherwise</returns>
        string AddNewPreset();

        /// <summary>
        /// determines whether a preset for the given name and owner already exists
        /// </summary>
        /// <param name="presetName">the preset name</param>
        /// <returns>true if the preset exists, false otherwise</returns>
        bool PresetExists(string presetName);

        /// <summary>
        /// Activates the preset with the given name
        /// </summary>
        /// <param name="presetName">the preset name</param>
        /// <param name="filter">
        /// The custom filter to apply, or null if the filter for the preset 
        /// should be applied and if matching is set to default
        /// <returns>false if there is no such preset</returns>
        bool ActivatePreset(string presetName, CustomFilterDescription filter);

        /// <summary>
        /// Activates the preset with the given name
        /// </summary>
        /// <param name="presetName">the preset name</param>
        /// <returns>false if there is no such preset</returns>
        bool ActivatePreset(string presetName);

        /// <summary>
        /// Merges unpack items from the specified folders and their sub-folders
        /// into the specified project bin.
        /// </summary>
        /// <param name="UnPackItemPaths">The project bin to unpack the items to.</param>
        /// <param name="tagName">The project bin to unpack the items to.</param>
        /// <returns>success/failure</returns>
        bool AddUnPackItemsToProjectBin(IList<string> UnPackItemPaths, string ProjectName);

        /// <summary>
        /// Adds Files to the specified folders and their sub-folders
        /// into the specified project bin.
        /// </summary>
        /// <param name="FileList">The file list to add to the bin</param>
        /// <param name="tagName">The project bin to add files to.</param>
        void AddFilesToProjectBin(IList<string> FileList, string tagName);

        /// <summary>
        /// Performs a select on the Project Bins if the specified binName exists
        /// </summary>
        /// <param name="tagName">The project bin to select.</param>
        /// <returns>success/failure</returns>
        bool SelectProjectBin(string tagName);
       
        /// <summary>
        /// Performs a select on the Filters if the specified filter tagName exists
        /// </summary>
        /// <param name="tagName">The project bin to select.</param>
        /// <returns>success/failure</returns>
        bool SelectTag(string tagName);
    }
}
