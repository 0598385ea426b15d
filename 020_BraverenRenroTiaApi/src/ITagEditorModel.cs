namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.AppFramework.WPF.Controls.FloatingWindow;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Defines an interface for an object that provides functionality related tag editing
    /// and handling within the application.
    /// </summary>
    public interface ITagEditorModel : IModel, IFeatureService, IFloatingWindowPanelModel
    {
        /// <summary>
        /// Event raised when the tag count statistic is updated
        /// </summary>
        event EventHandler TagCountsUpdated;

        /// <summary>
        /// Gets or sets a value indicating whether the Tag Editor should be
        /// visible and to display it on the settings section included.
        /// </summary>
        bool IsTagEditorPanelActivated { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the filter is active or not
        /// </summary>
        bool IsFilterActive { get; set; }

        /// <summary>
        /// Indicates whether the user wants to see which media would be shown if 
        /// the filter would be active.
        /// </summary>
        bool WantSimulatedMatchStats { get; set; }

        /// <summary>
        /// Determines whether the system tag is properly configured and ready for use.
        /// </summary>
        bool IsSystemTagConfigured { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the tag editor panel should
        /// be in apply tag mode or not.
        /// </summary>
        bool IsApplyTag { get; set; }

       /// <summary>
        /// Gets or sets a value indicating whether the tag editor panel should
        /// be in apply tag mode or not. It is meant for the UI and automatically
        /// depends on the selection on the MediaLibrary
        /// </summary>
        bool IsApplyToMediaEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether there are any MediaLibrary items selected or not.
        /// It is meant to be used for the UI.
        /// </summary>
        bool HasSelectedMedia { get; }

        /// <summary>
        /// Defines the system class id of the tag.
        /// This is an identifier used to tell one group of tags apart from others.
        /// </summary>
        string SystemTagClassId { get; }

        /// <summary>
        /// Assigns a given string filter
        /// </summary>
        IAssetFilter Filter { set; }

        /// <summary>
        /// Gets or sets the ui dispatcher.
        /// </summary>
        Dispatcher UiDispatcher { get; set; }

        /// <summary>
        /// Defines the group of highlighted tags
        /// </summary>
        IEnumerable<string> HighlightedTags { get; }

        /// <summary>
        /// Defines the media currently displayed in the library. 
        /// If this is an empty enumerable but the filter is active, then the filter
        /// should result in zero matches.
        /// </summary>
        IEnumerable<IDbObject> FilteredDbObjects { get; set; }

        /// <summary>
        /// Gets or sets the list of selected media items in the library
        /// </summary>
        IList<IDbObject> SelectedDbObjects { get; set; }

        /// <summary>
        /// Gets or sets the method with which the logical check state of a tag
        /// node is calculated from its state and its children's state.
        /// </summary>
        TagCheckMode CheckMode { get; set; }

        /// <summary>
        /// Gets or sets how tag lists should have their order
        /// determined.
        /// </summary>
        TagFilterMode FilterMode { get; set; }

        /// <summary>
        /// Gets or sets the active sort order of the user
        /// interface and its tag lists.
        /// </summary>
        TagListSortOrder ActiveSortOrder { get; set; }

        /// <summary>
        /// Determines if the tag tree has custom sort positions.
        /// Custom sort positions are only set after a drag and drop relocation
        /// of a node or by the model itself while reading and filling the tree's data
        /// with the information from a database. 
        /// </summary>
        bool HasCustomTagSortPositions { get; set; }

        /// <summary>
        /// Determines if a selection update from matches is currently in process
        /// </summary>
        bool InUpdateSelectionFromMatches { get; }

        /// <summary>
        /// Gets or sets the media library that tag editor should work with.
        /// </summary>
        IMediaLibraryModel LibraryModel { get; set; }

        /// <summary>
        /// Gets a command which defines the "Toggle is Filter Active" command
        /// </summary>
        ICommand ToggleIsFilterActive { get; }

        /// <summary>
        /// Gets a command which defines the highlight tag command
        /// </summary>
        ICommand HighlightTag { get; }

        /// <summary>
        /// Gets a command which defines the un-highlight tag command
        /// </summary>
        ICommand UnhighlightTag { get; }

        /// <summary>
        /// Gets a command which defines the apply selected tags command
        /// </summary>
        ICommand ApplySelectedTags { get; }

        /// <summary>
        /// Gets a command which defines the delete tag command
        /// </summary>
        ICommand DeleteTag { get; }

        /// <summary>
        /// Gets a command which defines the delete selected tags command
        /// </summary>
        ICommand DeleteSelectedTags { get; }

        /// <summary>
        /// Gets a command which defines the add tag command
        /// </summary>
        ICommand AddTag { get; }

        /// <summary>
        /// Gets a command which defines the delete all tags command
        /// </summary>
        ICommand DeleteAllTags { get; }

        /// <summary>
        /// Prepares an the tag editor model in order to accept edit events
        /// </summary>
        void Activate();

        /// <summary>
        /// Updates settings
        /// </summary>
        void UpdateSettings();

        /// <summary>
        /// Called when the tag editor model should be deactivated
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Renames a given tag name to target tag name. 
        /// </summary>
        /// <param name="srcTagName"></param>
        /// <param name="targetTagName"></param>
        void RenameTag(string srcTagName, string targetTagName);

        /// <summary>
        /// Renames all affected tags in a tag tree
        /// </summary>
        /// <param name="renamed">A map linking first the old and then the new tag path</param>
        void RenameTags(string srcTagPrefix, string replacement);

        /// <summary>
        /// Informs the model that a database record was changed externally.
        /// </summary>
        /// <param name="dbRecord"></param>
        void CommitRecordChanges(DbRecord dbRecord);

        /// <summary>
        /// Applies the given tags to all given db objects
        /// </summary>
        /// <param name="tagName">the tag to apply</param>
        /// <param name="dbObjects">the items</param>
        void ApplyTagToDbObjects(string tagName, IList<IDbObject> dbObjects);

        /// <summary>
        /// Applies the given tags to all given db objects
        /// </summary>
        /// <param name="sysTagClassId">the system tag class Id, or a null-Guid to get look up the Id first</param>
        /// <param name="tagName">the tag to apply</param>
        /// <param name="dbObjects">the items</param>
        void ApplyTagToDbObjects(string sysTagClassId, string tagName, IList<IDbObject> dbObjects);

        /// <summary>
        /// Replaces all old tag occurances from the given list of media with the new tag.
        /// </summary>
        /// <param name="sysTagClassId">the system tag class Id, or a null-Guid to get look up the Id first</param>
        /// <param name="oldTagName">the old tag</param>
        /// <param name="newTagName">the new tag</param>
        /// <param name="dbObjects">the assets that will be affected</param>
        void ReplaceTagOnDbObjects(string sysTagClassId, string oldTagName, string newTagName, IList<IDbObject> dbObjects);

        /// <summary>
        /// Called after a set of given db objects have been changed. This will trigger an update on
        /// the match count for all tags given a filter. The changed event is passed in and contains 
        /// a list of all changes.
        /// </summary>
        /// <param name="e">Events that were changed</param>
        /// <remarks>
        /// This method will finally trigger a call to the library to commit its array selection 
        /// change. The reason for this is that the tag editor model will be notified first about
        /// the change because it has registered an event. 
        /// </remarks>
        void UpdateTagMatchStats(IEnumerable<IDbObject> dbObjects);

        /// <summary>
        /// Called to update match statistics given objects and regardless of whether the filter is in 
        /// simulation mode or not.
        /// </summary>
        /// <param name="dbObjects">the db objects</param>
        void UpdateRealTagMatchStats(IEnumerable<IDbObject> dbObjects);

        /// <summary>
        /// Determines whether the user wants to use the tag editor for filtering the library
        /// </summary>
        /// <returns></returns>
        bool IsLibraryFilteringByTagsEnabled();

        /// <summary>
        /// Selects a tag based on its name or path using the filter select mode
        /// </summary>
        /// <returns>true if at least one tag was selected</returns>
        /// <param name="tagName">the tag's name</param>
        bool FilterSelectTag(string tagName);

        /// <summary>
        /// Called when the asset db was changed
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e);

        /// <summary>
        /// Returns the count of the selected tags for the Media Count in the tag editor.
        /// </summary>
        /// <returns></returns>
        int GetSelectedTagsItemCount();
    }
}
