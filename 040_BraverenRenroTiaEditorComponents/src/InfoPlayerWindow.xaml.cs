/*
 * Keeps one shared info/player window at a time: the static fields hold the window, its view and
 * its model. EnsureVisible either reactivates the existing window or builds the model, then the
 * view from it, then the window, and this order matters because the window constructor subscribes
 * to the static model. Bounds are restored from and saved to window settings under the key
 * "InfoPlayerWindow". When nothing was restored, the view is flagged as a first run and the model
 * gets an initial preview size limit. Closing shuts down view and model and clears all three
 * static fields, so the next call starts fresh.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class InfoPlayerWindow : CustomWindowBase
    {
        private static int _initPreviewMaxSize = 600;
        /// <summary>
        /// Static state shared by every call; the view and model belong to whichever window is
        /// currently in _instance.
        /// </summary>
        private static InfoPlayerView _view;
        private static InfoPlayerModel _model;
        private static InfoPlayerWindow _instance;
        private Point _dragStartPosition;
        /// <summary>
        /// Size from the last handled SizeChanged; it is only written while the adjustment flag
        /// below is set.
        /// </summary>
        private Size _newSize = Size.Empty;
        /// <summary>
        /// One-shot flag: set by a PreviewScaling change and cleared after the next size change has
        /// pulled the window back into the work area.
        /// </summary>
        private bool _resizeAdjustPosition;
        #region Initialization and shutdown

        private InfoPlayerWindow()
        {
            InitializeComponent();
            // Reads the static _model, so EnsureVisible must assign it before constructing the
            // window, as it does.
            _model.PropertyChanged += OnModelPropertyChanged;
            PreviewMouseLeftButtonDown += OnLeftButtonDown;
        }
        private void OnLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _dragStartPosition = e.GetPosition(this);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        /// <summary>
        /// Convenience overloads default the owner to the application's main window and show the
        /// window non-modal.
        /// </summary>
        public static InfoPlayerWindow EnsureVisible(IModel contextModel, InfoPlayerMode mode)
        {
            return EnsureVisible(contextModel, mode, System.Windows.Application.Current.MainWindow);
        }
        
        public static InfoPlayerWindow EnsureVisible(IModel contextModel, InfoPlayerMode mode, Window owner)
        {
            return EnsureVisible(contextModel, mode, owner, false);
        }
        public static InfoPlayerWindow EnsureVisible(IModel contextModel, InfoPlayerMode mode, Window owner, bool modalDlg)
        {
            DebugLog.Traceln(650, 0, "EnsureVisible started");

            // Close the Window immediately if it's there and it should run modal
            if (modalDlg && _instance != null)
            {
                _instance.Close();
                _instance = null;
            }

            // An open window is reused as it is: the new context model is ignored, and the mode
            // only decides whether playback starts.
            if (_instance != null)
            {
                DebugLog.Traceln(650, 0, "_instance is not null");
                _instance.Activate();
                if (mode == InfoPlayerMode.InfoAndPlayerAsPlayer || mode == InfoPlayerMode.InfoAndPlayerAsFullScreenPlayer)
                    _view.StartPlaying();
                return _instance;
            }

            // The model is built from whichever context interface the caller's model implements.
            if (contextModel is IMediaLibraryModel)
            {
                DebugLog.Traceln(650, 0, "libModel created");
                _model = new InfoPlayerModel(contextModel as IMediaLibraryModel, mode);
            }
            else if (contextModel is IContextNavigationModel)
            {
                _model = new InfoPlayerModel(contextModel as IContextNavigationModel, mode);
            }
            DebugLog.Traceln(650, 0, "Initialize _model");
            // The model is initialized before the view is created from it, and the view before the
            // window hosts it.
            _model.Initialize();

            using (var phase = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Create InfoPlayerView"))
                _view = new InfoPlayerView(_model);

            DebugLog.Traceln(650, 0, "Initialize _view");
            _view.Initialize();

            DebugLog.Traceln(650, 0, "Initialize _instance");
            _instance = new InfoPlayerWindow();

            // A null owner falls back to the main window, so Owner is set before the window is
            // shown and OnClosing can activate it.
            _instance.Owner = owner != null ? owner : System.Windows.Application.Current.MainWindow;
            _instance.Content = _view;

            bool showPreviewScaleRestored = true;
            // Returns false when no bounds are stored under this key, e.g. the first time the
            // window opens.
            var restored = WindowSettings.RestoreWindowBounds(_instance, "InfoPlayerWindow");
            if (!restored)
            {
                showPreviewScaleRestored = false;
                // Hide scale only in this case
                _view.FirstRun = true;
            }

            var window = new GBMess(DebugUser.Perf.Misc.OpenEditor, "Show InfoPlayerWindow");
            // The timing measurement is not disposed here but handed to DisposeOnIdle.
            GBMess.DisposeOnIdle(window);

            if (modalDlg)
            {
                DebugLog.Traceln(650, 0, "Show preview window modal");
                // Blocks until the dialog closes; the first-run preview size below is applied only
                // on the non-modal path.
                _instance.ShowDialog();
                _instance = null;
            }
            else
            {
                DebugLog.Traceln(650, 0, "Show preview window");
                _instance.Show();

                if (!showPreviewScaleRestored)
                {
                    // Uses the larger of 600 and MinWidth: a MinWidth of 450 gives 600, a MinWidth
                    // of 700 gives 700.
                    if (_instance.MinWidth < _initPreviewMaxSize)
                    {
                        _model.InitPreviewMaxSize = _initPreviewMaxSize;
                    }
                    else
                    {
                        _model.InitPreviewMaxSize = _instance.MinWidth;
                    }
                }
            }
            return _instance;
        }

        public static void HideWindow()
        {
            if (_instance != null)
                _instance.Close();
        }

        public static bool IsWindowVisible
        {
            // False when no window exists, including after OnClosed has cleared _instance.
            get  { return _instance != null ? _instance.IsVisible : false; }
        }

        public static void SwitchToInfo()
        {
            if (!IsWindowVisible)
                return;

            _view.SwitchPane(InfoPlayerPane.Info, false);
        }

        #endregion

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Does nothing unless a PreviewScaling change armed the adjustment, so ordinary user
            // resizes never move the window.
            if (!_resizeAdjustPosition)
                return;
            
            _newSize = e.NewSize;
            // A window whose left edge lies in the work area but whose right edge would pass it is
            // shifted left; e.g. with a work area right edge of 1920, Left 1500 and new width 600,
            // Left becomes 1320. A window already beyond the edge is left in place.
            if (Left <= SystemParameters.WorkArea.Right)
            {
                if (Left + _newSize.Width > SystemParameters.WorkArea.Right)
                {
                    Left = SystemParameters.WorkArea.Right - _newSize.Width;
                }
            }
            if (Top <= SystemParameters.WorkArea.Bottom)
            {
                if (Top + _newSize.Height > SystemParameters.WorkArea.Bottom)
                {
                    Top = SystemParameters.WorkArea.Bottom - _newSize.Height;
                }
            }

            _resizeAdjustPosition = false;
        }

        #region Event handlers

        // This method ensures that the active window isn't the Finder window so that
        // arrow keys and other key events are captured.
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves under the same key that RestoreWindowBounds reads in EnsureVisible.
            WindowSettings.SaveWindowBounds(this, "InfoPlayerWindow");

            if (_instance != null)
                _instance.Owner.Activate();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // Shuts down the view before the model, then clears all statics so IsWindowVisible
            // reports false and the next EnsureVisible rebuilds everything.
            _view.Shutdown();
            _model.Shutdown();

            _view = null;
            _model = null;
            _instance = null;
        }

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PreviewScaling")
            {
                // Arms the position adjustment for the next SizeChanged, which the scaling change
                // is expected to cause.
                _resizeAdjustPosition = true;
                if(_view != null && _view.FirstRun)
                {
                    // On a first run, pins Width and Height to the current actual size, resets the
                    // player dimensions and drops the initial preview limit to 0, so that limit
                    // applies only until the first scaling change.
                    var newHeight = this.ActualHeight;
                    var newWidth = this.ActualWidth;
                    this.Width = newWidth;
                    this.Height = newHeight;

                    _view.ResetPlayerDimensions();
                    _model.InitPreviewMaxSize = 0;
                }
            }
        }
        #endregion
    }
}
