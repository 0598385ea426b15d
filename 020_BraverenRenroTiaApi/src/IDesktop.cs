using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

using Braveren.AppFramework.WPF;
using Braveren.AppFramework;


namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Flags enum, so several positions can be combined into one value.
    /// </summary>
    [Flags]
    public enum ContentUIPosition
    {
        FullScreen = 0x1,
        LeftTop = 0x2,
        RightTop = 0x4,
        RightBottom = 0x8,
        SecondMonitor = 0x10,
    };

    /// <summary>
    /// Interface for desktop
    /// </summary>
    public interface IDesktop : IPublicInterface, INotifyPropertyChanged
    {
        /// <summary>
        /// Each open editor has its own editor model; CurrentEditor returns the active one.
        /// </summary>
        IAuthoringModeModel AuthoringModeModel { get; }
        /// <summary>
        /// Get the canvas for overlay controls, such as context menu system
        /// </summary>
        Canvas GetDesktopCanvas();

        /// <summary>
        /// Get all opended window which owned by desktop
        /// </summary>
        Window[] GetNestedWindows();

        /// <summary>
        /// Launch the Desktop and all included UI based initialization
        /// </summary>
        void Start(bool _initMode);

        /// <summary>
        /// Initialize the modules after application started
        /// </summary>
        void PostInit();

        /// <summary>
        /// Links a file filter and a default folder to the editor type that opens matching files.
        /// </summary>
        void RegisterEditorOpenFileFilter(String Filter, String DefaultFolder, Type EditorType);

        void AddFullSizedEditorUI(IEditorModel editorModel);
        /// <summary>
        /// Adds the editor with a given view but does not show it; ShowFullsizedEditorView shows it
        /// later.
        /// </summary>
        void AddFullSizedEditorUIWithOutShow(IEditorModel editorModel, IEditorView editorView);

        /// <summary>
        /// Create an editor view and add it to the desktop UI space
        /// </summary>
        /// <param name="objData">The object that's used to create editor model type</param>
        /// <param name="hint">The hint info for the editor</param>
        /// <param name="bModal">The hint info for the editor</param>
        /// <param name="contextNavigationModel">The existing context navigation model. Set to null to create a new context navigation model</param>
        /// <param name="shutdownContextNavigationModel">If a new context navigation model is created, set this to true will shutdown the context navigation model at editor shutdown.
        ///  Set this to false if you don't want to shutdown the context navigation model. This parameter is ignore if the contextNavigationModel parameter is null. </param>
        /// <returns>The editor model that created</returns>
        IEditorModel OpenNewEditor(object objData, string hint, bool bModal, IModel contextNavigationModel, bool shutdownContextNavigationModel, ICommandSequence ParentCommandSequence);

        /// <summary>
        /// Shows the editor view corresponding to the editor model if it exists
        /// </summary>
        /// <param name="editor"></param>
        void ShowFullsizedEditorView(IEditorModel editor, bool bModal);

        void ActivateEditor(IEditorModel editor);

        IEditorModel CurrentEditor { get; }

        IEnumerable<IEditorModel> GetOpenEditors();

        /// <summary>
        /// Position of the editor among the open editors.
        /// </summary>
        int GetEditorIndex(IEditorModel model);

        /// <summary>
        /// Close the desktop - will close all open editors
        /// </summary>
        void CloseDesktop();

        /// <summary>
        /// Returns true if the desktop was closed by the user
        /// </summary>
        bool IsDesktopClosing { get; }
        bool IsDesktopCrashRepairing { get; set; }

        /// <summary>
        /// Returns true if the first launch wizard is shown
        /// </summary>
        bool IsFirstLaunch { get; }

        /// <summary>
        /// Handlers can cancel the closing of the desktop through the CancelEventArgs.
        /// </summary>
        event System.ComponentModel.CancelEventHandler PreviewClosing;

        event EventHandler<EditorActivatingEventArgs> EditorActivating;

        Boolean bUIAutomation { get; }

        void CleanupMemoryNow();
        /// <summary>
        /// Debugging helpers that group leak checks by name.
        /// </summary>
        void CheckFromMemoryLeaks(string GroupName);	// debug
        void PrintMemoryLeaks(string Group);

        /// <summary>
        /// bBlockCallingThread true makes the call wait on the calling thread while the message is
        /// shown.
        /// </summary>
        void ShowEffectSystemWaitMessage(Boolean bBlockCallingThread, Boolean bOnlySystemEffects);

        /// <summary>
        /// This event is fired when a new feature has been
        /// activated.  The integer parameter passed in will be an ID describing
        /// what feature has been activated.  Apps can add in seperate values to indicate
        /// what UI states have been activated and will need to be updated.
        /// </summary>
        event Action<UInt32> FeatureActivated;

        /// <summary>
        /// EnableStudio and DisableStudio turn the whole studio UI on and off, for example during
        /// modal work.
        /// </summary>
        void EnableStudio();
        void DisableStudio();

        /// <summary>
        /// When open for the first time this property will return true.  From this point
        /// the "project" menu will have a different look.  This bool will return true for
        /// one session and then return false afterwards.
        /// </summary>
        bool IsNeedToAddDefaultEffects { get; set; }
        bool IsNeedToAddProjectBinSample { get; set; }
        void StopPlayer();

        void MinimalizeDeskTop();
        void ActiveDeskTop();
        void UpdateFeaturesButtonStateWhenExport(Boolean isEnabled);
        /// <summary>
        /// Returns whether the desktop could be shut down.
        /// </summary>
        bool TryToCloseItDown();
        Boolean IsEditorRunning { get; set; }
        String MessageText { get; set; }
        /// <summary>
        /// Gets a command that will undo the last action in the undo queue.
        /// </summary>
        System.Windows.Input.ICommand UndoCommand { get; }

        /// <summary>
        /// Gets a command that will redo the last action in the redo queue.
        /// </summary>
        System.Windows.Input.ICommand RedoCommand { get; }

        void AddProjectNoteCommand(ModelCommand openProjectNoteCommand);

        /// <summary>
        /// Runs the open command with the given parameter.
        /// </summary>
        void ExecuteOpen(object parameter);
}
}
