using System;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Base class for an editor model
    /// </summary>
    public interface IEditorModel : Braveren.AppFramework.WPF.IModel, System.ComponentModel.INotifyPropertyChanged, ICommandSequenceHolder
    {
        /// <summary>
        /// Nests another editor model under this one.
        /// </summary>
        void AddNestedEditorModel(IEditorModel editor);

        /// <summary>
        /// Creates a command sequence by name under a given parent sequence.
        /// </summary>
        void CreateCommandSequence(string strCommandSeqName, ICommandSequence ParentCommandSequence);

        /// <summary>
        /// A generic data object associated with the model
        /// </summary>
        object objData { get; set; }

        /// <summary>
        /// A generic data object used to store the current edited object
        /// </summary>
        object CurrentObject { get; set; }
        
        /// <summary>
        /// Associate a navigation model with the editor model
        /// </summary>
        void SetContextNavigationModel(Braveren.AppFramework.WPF.IModel ContextModel, bool bShutdownOnEditorClose);

        /// <summary>
        /// Gets the model associated with the editor. Currently, it is only deciding whether to put up the
        /// shuffler or not on the main screen. 
        /// </summary>
        /// <remarks>Maybe this should be a managed extendable property</remarks>
        Braveren.AppFramework.WPF.IModel ContextNavigationModel { get; }
       
        /// <summary>
        /// The name of the editor
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// A compact description of the editor
        /// </summary>
        string Describe { get; }

        /// <summary>
        /// Name of the editor window. Used to identify which editor window hosts this editor 
        /// </summary>
        string EditorWindowName { get; }

        /// <summary>
        /// The displayed file path of the file edited by the editor
        /// </summary>
        string FilePath { get; set; }

        /// <summary>
        /// Indicates whether the model has changes pending
        /// </summary>
        bool Dirty { get; }
        
        /// <summary>
        /// If dirty save changes (and ask if needed).
        /// </summary>
        /// <returns>Returns true if successful (or no save needed) and false for cancel</returns>
        bool Save();

        /// <summary>
        /// Overload of Save; the flag chooses whether the user is asked before saving. Returns
        /// false on cancel, as with Save().
        /// </summary>
        bool Save(bool bAskToSave);

        /// <summary>
        /// Whether the editor is shown at full size.
        /// </summary>
        bool IsFullsized { get; set; }

        /// <summary>
        /// Shown / hide editor 
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Hide editor
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Save and close
        /// </summary>
        bool SaveAndClose(bool bAskToSave);

        /// <summary>
        /// Cancel changes and close
        /// </summary>
        void CancelAndClose();

        /// <summary>
        /// Indicate whether we are shutting down
        /// </summary>
        bool IsShuttingDown { get; }
        
        /// <summary>
        /// Designate a new initial folder when saving new documents
        /// </summary>
        /// <param name="newFolder">New folder</param>
        void SaveDefaultOpenFolder(string newFolder);

        /// <summary>
        /// Determine whether changes in an object which implements IEditable have any affect on this editor instance.
        /// </summary>
        /// <param name="changes">   IEditable reports these changes. </param>
        /// <returns>returns true if the model should update itself</returns>
        bool IsUpdateAllowed(DocumentChangedEventArgs changes);

        /// <summary>
        /// Reports whether undo is available for this editor.
        /// </summary>
        bool IsUndoEnable();

        /// <summary>
        /// Raised when a model is added to or removed from this editor's nested models, or from
        /// those of an editor nested in it at any depth.
        /// </summary>
        event NestedModelAddedEventHandler NestedModelAdded;

        /// <summary>
        /// True once the editor was initialized (Initialize, with or without MVC information).
        /// </summary>
        bool IsInitialized { get; }
        void Initialize();

        event NestedModelRemovedEventHandler NestedModelRemoved;
    }

    /// <summary>
    /// Editor model factory
    /// </summary>
    public interface IEditorModelFactory
    {
        /// <summary>
        /// Create an editor model that matches this object (taking into account a possible hint of what we want to do with it)
        /// </summary>
        /// <param name="objData">Object to create editor for</param>
        /// <param name="Hint">Hint (can be null for no hint)</param>
        /// <remarks>The modelFactory should ALWAYS call MatchObject to determine whether this factory can create a matching OM</remarks>
        IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence);

        /// <summary>
        /// Query editor suitability for this object / hint
        /// </summary>

        EditorModelRanking GetRanking(object objData, string Hint);

        /// <summary>
        /// Determine whether it is OK to open this object in this editor when it is added
        /// </summary>
        bool CanOpenWhenAdded(object objData, string Hint);

        /// <summary>
        /// Determine whether it is OK to open this object in this  editor from a context menu. (NOT used when object is added)
        /// </summary>
        bool CanOpenFromContextMenu(object objData, string Hint);

        /// <summary>
        /// The name of the editor created by this editor factory
        /// </summary>
        string EditorName { get; }

        /// <summary>
        /// Name of the data template for this editor
        /// </summary>
        string DataName { get; }
    }

    /// <summary>
    /// The editor model manager
    /// </summary>
    public interface IEditorModelManager : IPublicInterface
    {
        /// <summary>
        /// Creates an EditorModel matching the specified object ( and an optional hint of desired behaviour )
        /// </summary>
        /// <param name="objData">Object to look for a match</param>
        /// <param name="Hint">Editor may use this hint to take a specific action (for example 'Alt Click'). Pass null for no hint</param>
        IEditorModel GetEditorModel(object objData, string Hint, ICommandSequence ParentCommandSequence);

        /// <summary>
        /// Gets a list of editors which match the specified data object
        /// </summary>
        /// <param name="objData">The data object to match</param>
        /// <param name="hint">Editor may use this hint to take a specific action (for example 'Alt Click'). Pass null for no hint</param>
        IList<IEditorModelFactory> GetMatchingEditors(object objData, string hint);

        /// <summary>
        /// Register an Editor Model 
        /// </summary>
        /// <param name="editor">A factory for this Editor Model </param>
        bool RegisterEditorModel(IEditorModelFactory editor);

        /// <summary>
        /// Unregister a previously registered Editor Model. This should be called when the extension providing the Editor Model 
        /// is disabled or removed 
        /// </summary>
        /// <param name="editor">The factory which created this editor </param>
        bool UnregisterEditorModel(IEditorModelFactory editor);

        /// <summary>
        /// Given an IModel return the first IEditorModel in its parent lineage.
        /// This could be null if the provided IModel is not associated with any IEditorModel.
        /// </summary>
        IEditorModel FindRootEditor(Braveren.AppFramework.WPF.IModel model);

        /// <summary>
        /// Look up an editor factory.
        /// </summary>
        IEditorModelFactory FindEditorFactory(System.Type factoryType);

        /// <summary>
        /// Restore editor states that were saved earlier
        /// </summary>
        /// <param name="bRecoveryMode">Crash, restart recovery (look for "auto.save/recovery" files, not all)</param>
        /// <returns>returns a value indicating whether or not any editor models were restored</returns>
        bool RestoreEditors(bool bRecoveryMode);

        /// <summary>
        /// Indicate whether we are in crash recovery mode or not
        /// </summary>
        bool IsRecoveryMode { get; }

        /// <summary>
        /// Reset stored editor states
        /// </summary>
        void ResetStoredEditors();

        /// <summary>
        /// Save active editor
        /// </summary>
        void SaveActiveEditor(IEditorModel em);
    }
}
