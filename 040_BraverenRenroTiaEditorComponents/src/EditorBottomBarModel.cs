/*
 * Holds the state behind the editor's bottom bar: which elements it shows, the commands its
 * buttons bind to, the caption, and the pan-zoom and navigation models the view embeds. Elements
 * has to be set before Initialize, because Initialize creates the Ok, Cancel and Info commands
 * only for flags already present. Initialize also ties the model to its owner editor, through
 * which Ok and Cancel close the editor. Caption changes are passed on through the CaptionChanged
 * event as well as through property change notification. The Info command toggles the info player
 * window and keeps its State in step with that window's closing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public sealed class EditorBottomBarModel : Model, IEditorBottomBarModel, IPublicInterface
    {
        #region Properties

        public string Description
        {
            get { return "EditorBottomBarModel"; }
        }

        /// <summary>
        /// The editor that owns this bar; it is set by Initialize and is the target of the Ok and
        /// Cancel actions.
        /// </summary>
        private IEditorModel _ownerModel;

        private string _caption = "";

        private IPanZoomModel _panZoomModel;
        private IModel _contextNavigationModel;
        /// <summary>
        /// The flag set that IsExist reads when Initialize decides which commands to create.
        /// </summary>
        private EditorBottomBarElements _elements;

        public void Initialize(IEditorModel ownerModel)
        {
            _ownerModel = ownerModel;

            // The field is assigned before this check, so a null owner still throws
            // ArgumentNullException but leaves the field null.
            if (_ownerModel == null)
            {
                throw new ArgumentNullException("ownerModel", "ownerModel cannot be null for initialize method");
            }

            // Commands exist only for elements present in Elements at this moment; flags added
            // later get no command from here.
            if (IsExist(EditorBottomBarElements.Cancel))
            {
                CancelCommand = new StateModelCommand(CancelCommandExecute);
            }

            if (IsExist(EditorBottomBarElements.Ok))
            {
                OkCommand = new StateModelCommand(OkCommandExecute);
            }


            if (IsExist(EditorBottomBarElements.Info))
            {
                InfoCommand = new StateModelCommand(InfoCommandExecute);
            }
            // Copied from the owner so that the view can build the navigator from it; the setter
            // raises a change only when the reference differs.
            ContextNavigationModel = ownerModel.ContextNavigationModel;
        }

        /// <summary>
        /// The same all-bits test as the converter's IsExist, applied to this model's Elements.
        /// </summary>
        private bool IsExist(EditorBottomBarElements element)
        {
            return (Elements & element) == element;
        }

        private void OkCommandExecute(object parameter)
        {
            // Raises CaptionChanged with the current caption before saving, so listeners see the
            // final caption before the editor closes; false is passed through to SaveAndClose.
            OnCaptionChanged();
            _ownerModel.SaveAndClose(false);
        }

        private void CancelCommandExecute(object parameter)
        {
            _ownerModel.CancelAndClose();
        }

        public IPanZoomModel PanZoomModel
        {
            get { return _panZoomModel; }
            set
            {
                // Raises a change only when the reference differs. The view listens for this name
                // to swap its embedded pan-zoom view.
                if (_panZoomModel != value)
                {
                    _panZoomModel = value;
                    OnPropertyChanged("PanZoomModel");
                }
            }
        }

        public IModel ContextNavigationModel
        {
            get { return _contextNavigationModel; }
            set
            {
                if (_contextNavigationModel != value)
                {
                    _contextNavigationModel = value;
                    OnPropertyChanged("ContextNavigationModel");
                }
            }
        }

        public EditorBottomBarElements Elements
        {
            get { return _elements; }
            // Raises a change on every set, even for an equal value.
            set
            {
                _elements = value;
                OnPropertyChanged("Elements");
            }
        }

        public string Caption
        {
            get { return _caption; }
            // Every set raises both the property change and CaptionChanged, with no equality
            // check.
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
                OnCaptionChanged();
            }
        }

        public event Action<string> CaptionChanged;

        private void OnCaptionChanged()
        {
            // The handler is copied to a local, so that one removed between the null check and the
            // call cannot lead to calling null.
            var handler = CaptionChanged;
            if (handler != null) handler(Caption);
        }

        /// <summary>
        /// Of the commands below, this class assigns only OkCommand, CancelCommand and InfoCommand;
        /// the rest stay null unless a caller sets them.
        /// </summary>
        private StateModelCommand _saveAsCommand;

        public StateModelCommand SaveAsCommand
        {
            get { return _saveAsCommand; }
            set
            {
                _saveAsCommand = value;
                OnPropertyChanged("SaveAsCommand");
            }
        }

        private StateModelCommand _okCommand;

        public StateModelCommand OkCommand
        {
            get { return _okCommand; }
            set
            {
                _okCommand = value;
                OnPropertyChanged("OkCommand");
            }
        }

        private StateModelCommand _cancelCommand;

        public StateModelCommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                _cancelCommand = value;
                OnPropertyChanged("CancelCommand");
            }
        }

        private StateModelCommand _advanceCommand;

        public StateModelCommand AdvanceCommand
        {
            get { return _advanceCommand; }
            set
            {
                _advanceCommand = value;
                OnPropertyChanged("AdvanceCommand");
            }
        }

        private StateModelCommand _infoCommand;

        public StateModelCommand InfoCommand
        {
            get { return _infoCommand; }
            set
            {
                _infoCommand = value;
                OnPropertyChanged("InfoCommand");
            }
        }

        private StateModelCommand _rotateLeftCommand;

        public StateModelCommand RotateLeftCommand
        {
            get { return _rotateLeftCommand; }
            set
            {
                _rotateLeftCommand = value;
                OnPropertyChanged("RotateLeftCommand");
            }
        }

        private StateModelCommand _rotateRightCommand;

        public StateModelCommand RotateRightCommand
        {
            get { return _rotateRightCommand; }
            set
            {
                _rotateRightCommand = value;
                OnPropertyChanged("RotateRightCommand");
            }
        }

        private StateModelCommand _fullScreenCommand;

        public StateModelCommand FullScreenCommand
        {
            get { return _fullScreenCommand; }
            set
            {
                _fullScreenCommand = value;
                OnPropertyChanged("FullScreenCommand");
            }
        }

        private StateModelCommand _showGridCommand;

        public StateModelCommand ShowGridCommand
        {
            get { return _showGridCommand; }
            set
            {
                _showGridCommand = value;
                OnPropertyChanged("ShowGridCommand");
            }
        }

        private StateModelCommand _splitCommand;
        private StateModelCommand _splitVertical2WindowsCommand;
        private StateModelCommand _splitHorizontal2WindowsCommand;

        public StateModelCommand SplitCommand
        {
            get { return _splitCommand; }
            set
            {
                _splitCommand = value;
                OnPropertyChanged("SplitCommand");
            }
        }

        public StateModelCommand SplitVertical2WindowsCommand
        {
            get { return _splitVertical2WindowsCommand; }
            set
            {
                _splitVertical2WindowsCommand = value;
                OnPropertyChanged("SplitVertical2WindowsCommand");
            }
        }

        public StateModelCommand SplitHorizontal2WindowsCommand
        {
            get { return _splitHorizontal2WindowsCommand; }
            set
            {
                _splitHorizontal2WindowsCommand = value;
                OnPropertyChanged("SplitHorizontal2WindowsCommand");
            }
        }

        #endregion

        /// <summary>
        /// Setting LibraryModel raises no change notification; it is read only when the info panel
        /// opens.
        /// </summary>
        private IRichLibraryModel _libraryModel;

        public IRichLibraryModel LibraryModel
        {
            get { return _libraryModel; }
            set { _libraryModel = value; }
        }

        #region Private Methods

        /// <summary>
        /// Toggles on the command's State: when false, it shows the panel and sets State to true;
        /// when true, it hides the panel and sets State to false.
        /// </summary>
        private void InfoCommandExecute(object parameter)
        {
            if (!InfoCommand.State)
            {
                ShowInfoPanel(parameter);
                InfoCommand.State = true;
            }
            else
            {
                HideInfoPanel();
                InfoCommand.State = false;
            }
        }

        private void ShowInfoPanel(object parameter)
        {
            IModel model;

            // The library's inner model takes precedence over the context navigation model as the
            // subject of the info window. If both are null, nothing is shown.
            IRichLibraryModel libraryModel = _libraryModel;
            if (libraryModel != null)
            {
                model = libraryModel.LibraryModel;
            }
            else
            {
                model = ContextNavigationModel;
            }

            if (model != null)
            {
                InfoPlayerWindow.EnsureVisible(model, InfoPlayerMode.Info);
                InfoPlayerWindow infoPanel = InfoPlayerWindow.EnsureVisible(model, InfoPlayerMode.Info);
                if (infoPanel != null)
                {
                    // Removing the handler before adding it keeps exactly one Closing subscription
                    // when the same window comes back on repeated opens.
                    infoPanel.Closing -= OnInfoPanelWindowClosing;
                    infoPanel.Closing += OnInfoPanelWindowClosing;
                    // When the command parameter is an element in the visual tree, its enclosing
                    // Window becomes the info window's owner.
                    if (parameter is UIElement)
                    {
                        var window = VisualTree.FindAssignableParent(parameter as UIElement, typeof(Window)) as Window;
                        if (window != null)
                        {
                            infoPanel.Owner = window;
                        }
                    }
                }
            }
        }

        private void HideInfoPanel()
        {
            InfoPlayerWindow.HideWindow();
        }

        /// <summary>
        /// Resets State however the window is closed, so the next Info click shows the window again
        /// instead of trying to hide it.
        /// </summary>
        private void OnInfoPanelWindowClosing(object sender, CancelEventArgs e)
        {
            InfoCommand.State = false;
        }

        /// <summary>
        /// Defaults to true. The view checks it in Initialize to decide whether to build the
        /// navigator.
        /// </summary>
        private bool _navigationDisplayEnable = true;

        public bool NavigationDisplayEnable
        {
            get { return _navigationDisplayEnable; }
            set
            {
                if (_navigationDisplayEnable != value)
                {
                    _navigationDisplayEnable = value;
                    OnPropertyChanged("NavigationDisplayEnable");
                }
            }
        }

        #endregion
    }
}
