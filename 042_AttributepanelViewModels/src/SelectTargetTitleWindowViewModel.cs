/*
 * Builds a dialog view model that lists the text of each object in a workspace and asks its window
 * to close when the user applies or cancels. The constructor fills TitleList from the workspace
 * before it creates the two commands. The apply command raises RequestCloseWindow with true and
 * the cancel command raises it with false. TitleSelectedIndex keeps the user's choice for binding.
 */
using ModelCommand = Braveren.AppFramework.WPF.ModelCommand;
using System;
using Attributepanel.WindowServices;
using System.Windows.Input;
using Title3DAdapter;
using System.Collections.ObjectModel;
using Api;

namespace Attributepanel.ViewModels
{
    /// <summary>
    /// Holds no reference to its window; the only way it closes the dialog is by raising
    /// RequestCloseWindow, so the window has to subscribe to that event for the commands to have
    /// any effect.
    /// </summary>
    class SelectTargetTitleWindowViewModel : ObservableObject, ISelectTargetTitleWindowViewModel, IDialogResultRequest
    {
        #region Properties

        /// <summary>
        /// Created lazily by the TitleList getter, so readers of the property never see null even
        /// before LoadTitleList runs.
        /// </summary>
        ObservableCollection<string> _titleList;
        int _titleSelectedIndex;
        ModelCommand _applyCommand;
        ModelCommand _cancelCommand;

        public Title3DWorkspace Workspace { get; private set; }
        public ICommand ApplyCommand
        {
            get { return _applyCommand; }
        }
        
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }
        
        public ObservableCollection<string> TitleList
        {
            get
            {
                if (_titleList == null)
                {
                    _titleList = new ObservableCollection<string>();
                }
                return _titleList;
            }
        }

        public int TitleSelectedIndex
        {
            get
            {
                return _titleSelectedIndex;
            }

            set
            {
                // Notification is raised only for a real change; setting the same index again does
                // nothing.
                if (_titleSelectedIndex != value)
                {
                    _titleSelectedIndex = value;
                    Notify("TitleSelectedIndex");
                }
            }
        }
        #endregion

        #region 实现IDialogResultRequest接口

        public event EventHandler<RequestCloseWindowEventArgs> RequestCloseWindow;

        #endregion

        #region Methods

        public SelectTargetTitleWindowViewModel(Title3DWorkspace workspace)
        {
            Workspace = workspace;

            LoadTitleList();

            // Both commands are created after the list is loaded, and both can-execute checks
            // return true, so apply and cancel are always enabled.
            _applyCommand = new ModelCommand(ExecuteApplyCommand, CanExecuteApplyCommand);
            _cancelCommand = new ModelCommand(ExecuteCancelCommand, CanExecuteCancelCommand);
        }

        void LoadTitleList()
        {
            if (Workspace != null)
            {
                // The count is read once before the loop, and every index from 0 to count minus
                // one is fetched as a Title3DTitle and its text appended in that order, so list
                // positions match workspace object indices.
                for (uint index = 0, count = Workspace.GetObjectCount(); index < count; index++)
                {
                    TitleList.Add(Workspace.GetObject<Title3DTitle>(index).GetText());
                }
            }

            // Notification is raised even when Workspace is null, in which case the list stays
            // empty.
            Notify("TitleList");
        }
        
        bool CanExecuteCancelCommand(object arg)
        {
            return true;
        }

        void ExecuteCancelCommand(object obj)
        {
            // With no subscriber the null-conditional call does nothing; false marks the dialog as
            // cancelled.
            RequestCloseWindow?.Invoke(this, new RequestCloseWindowEventArgs(false));
        }

        bool CanExecuteApplyCommand(object arg)
        {
            return true;
        }

        void ExecuteApplyCommand(object obj)
        {
            // True marks the dialog as applied; the chosen entry stays in TitleSelectedIndex.
            RequestCloseWindow?.Invoke(this, new RequestCloseWindowEventArgs(true));
        }

        #endregion
    }
}
