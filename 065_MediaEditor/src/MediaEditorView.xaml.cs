/*
 * Code-behind for the media editor's control. The mode buttons and the video/audio check commands
 * change the MediaEditorModel found in DataContext and trace analytics events, while OK and Cancel
 * save or cancel through the editor model. The control also shows a zoom factor display while the
 * sub-editor's pan-and-zoom calculator is changing: each change adds the display and restarts a
 * 2.5-second timer whose tick removes it again. LoadPnZ and UnloadPnZ connect and disconnect that
 * calculator; they run on load and unload, and the owning view also calls them when a sub-editor
 * is added or shuts down. Up and Down keys that come from a button are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for MediaEditorView.xaml
    /// </summary>
    public partial class MediaEditorViewControl : UserControl
    {
        /// <summary>
        /// Holds the current sub-editor's calculator so its PropertyChanged handler can be removed
        /// later. It is null while no calculator is connected.
        /// </summary>
        Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator _PnZ;
        /// <summary>
        /// Seconds the zoom factor display stays visible after the last pan-and-zoom change.
        /// </summary>
        const double _PnZRemoverTimerInterval = 2.5;
        System.Windows.Threading.DispatcherTimer _PnZRemoverTimer;

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            var item = e.OriginalSource as System.Windows.Controls.Button;
            // An Up or Down key whose original source is a Button is marked handled and goes no
            // further. All other keys go on to the base class handler.
            if ((e.Key == Key.Down) || (e.Key == Key.Up))
            {
                if (item != null)
                {
                    e.Handled = true;
                    return;
                }

            }

            base.OnPreviewKeyUp(e);
        }

        public MediaEditorViewControl()
        {
            // The timer is created disabled, so the display is only removed after OnPnZChanged has
            // started the timer.
            _PnZRemoverTimer = new System.Windows.Threading.DispatcherTimer();
            _PnZRemoverTimer.IsEnabled = false;
            _PnZRemoverTimer.Interval = TimeSpan.FromSeconds(_PnZRemoverTimerInterval);
            _PnZRemoverTimer.Tick += OnPnZRemoverTimerTick;

            InitializeComponent();

            // The video and audio tabs run ToVideoCommand and ToAudioCommand when they are
            // checked.
            video.CheckCommand = new Braveren.AppFramework.WPF.ModelCommand(ToVideoCommand);
            audio.CheckCommand = new Braveren.AppFramework.WPF.ModelCommand(ToAudioCommand);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // ensure that the ZoomFactorDisplay is hidden when loading
            MediaContentGrid.Children.Remove(ZoomFactorDisplay);
            // Unloading first lets LoadPnZ below pick up the current sub-editor's calculator,
            // because LoadPnZ keeps any _PnZ that is already set.
            UnloadPnZ();

            // connect the view to the PnZ model
            if (DataContext is MediaEditorModel)
            {
                LoadPnZ();
            }

            // track mode changes and send them to analytics if necessary
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    // Traces which tab is open for an audio/video clip editor, then traces the
                    // current edit mode. PanAndZoom and any mode not listed trace nothing.
                    if (Model.SubEditorModel != null && Model.SubEditorModel is ClipEditorAVModel)
                    {
                        if ((Model.SubEditorModel as ClipEditorAVModel).bVideoMode)
                        {
                            UEIPCS.UEIPAdapter.Trace("Video tab", "Open");
                        }
                        else
                        {
                            UEIPCS.UEIPAdapter.Trace("Audio tab", "Open");
                        }
                    }
                    switch (Model.Mode)
                    {
                        case MediaEditorModel.EditMode.PanAndZoom:
                            break;
                        case MediaEditorModel.EditMode.Correction:
                            UEIPCS.UEIPAdapter.Trace("Correction", "Open");
                            break;
                        case MediaEditorModel.EditMode.Effects:
                            UEIPCS.UEIPAdapter.Trace("Effects", "Open");
                            break;
                        case MediaEditorModel.EditMode.TransitionsIn:
                            UEIPCS.UEIPAdapter.Trace("Transition In", "Open");
                            break;
                        case MediaEditorModel.EditMode.TransitionsOut:
                            UEIPCS.UEIPAdapter.Trace("Transition Out", "Open");
                            break;
                    }
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {

            UnloadPnZ();
        }

        public void LoadPnZ()
        {
            // DataContext must be a MediaEditorModel here. Nothing is connected when there is no
            // sub-editor, and an existing _PnZ is kept, so UnloadPnZ has to run before switching
            // to another sub-editor's calculator.
            IMediaEditorSubEditorModel Sub = (DataContext as MediaEditorModel).SubEditorModel;
            if (Sub != null)
            {
                _PnZRemoverTimer.Tick += OnPnZRemoverTimerTick;
                if (_PnZ == null)
                {
                    _PnZ = Sub.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator;

                    _PnZ.PropertyChanged += OnPnZChanged;
                }
            }
        }
        public void UnloadPnZ()
        {
            // Can run repeatedly: removing a handler that is not subscribed has no effect, and
            // _PnZ ends up null either way.
            _PnZRemoverTimer.Tick -= OnPnZRemoverTimerTick;
            if (_PnZ != null)
            {
                _PnZ.PropertyChanged -= OnPnZChanged;
            }
            _PnZ = null;
        }

        private void OnPnZChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // check that the ZoomFactorDisplay is present
            // (requested after every reset/restore of the pan and zoom settings
            // that are cleared when switching between video and other modes)
            if (!MediaContentGrid.Children.Contains(ZoomFactorDisplay))
            {
                MediaContentGrid.Children.Add(ZoomFactorDisplay);
            }

            // Stopping and then starting restarts the countdown, so the display stays until 2.5
            // seconds pass without another change.
            _PnZRemoverTimer.Stop();
            _PnZRemoverTimer.Start();
        }

        private void OnPnZRemoverTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer makes each countdown remove the display only once.
            _PnZRemoverTimer.Stop();
            if (MediaContentGrid.Children.Contains(ZoomFactorDisplay))
            {
                MediaContentGrid.Children.Remove(ZoomFactorDisplay);
            }
        }

        private void btCorrections_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    // The "Choose" event is traced only when the mode actually changes, but the
                    // mode is assigned in either case.
                    if (Model.Mode != MediaEditorModel.EditMode.Correction)
                    {
                        UEIPCS.UEIPAdapter.Trace("Corrections", "Choose");
                    }
                    Model.Mode = MediaEditorModel.EditMode.Correction;
                }
            }
        }

        private void btTransitionsOut_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    if (Model.Mode != MediaEditorModel.EditMode.TransitionsOut)
                    {
                        UEIPCS.UEIPAdapter.Trace("Transition Out", "Choose");
                    }
                    Model.Mode = MediaEditorModel.EditMode.TransitionsOut;
                }
            }
        }

        private void btTransitionsIn_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    if (Model.Mode != MediaEditorModel.EditMode.TransitionsIn)
                    {
                        UEIPCS.UEIPAdapter.Trace("Transition In", "Choose");
                    }
                    Model.Mode = MediaEditorModel.EditMode.TransitionsIn;
                }
            }
        }

        private void btEffects_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    if (Model.Mode != MediaEditorModel.EditMode.Effects)
                    {
                        UEIPCS.UEIPAdapter.Trace("Effects", "Choose");
                    }
                    Model.Mode = MediaEditorModel.EditMode.Effects;
                }
            }
        }

        /// <summary>
        /// Pan and zoom, like 360 video below, is selected without any analytics trace.
        /// </summary>
        private void btPanAndZoom_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    Model.Mode = MediaEditorModel.EditMode.PanAndZoom;
                }
            }
        }

        private void btVideo360_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null)
                {
                    Model.Mode = MediaEditorModel.EditMode.Video360;
                }
            }
        }


        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Calls SaveAndClose(false) on the editor model, and does nothing when DataContext is
            // not an editor model.
            if (DataContext is Braveren.RenroTia.Api.IEditorModel)
            {
                (DataContext as Braveren.RenroTia.Api.IEditorModel).SaveAndClose(false);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is Braveren.RenroTia.Api.IEditorModel)
            {
                (DataContext as Braveren.RenroTia.Api.IEditorModel).CancelAndClose();
            }
        }

        /// <summary>
        /// switches to video mode
        /// </summary>
        /// <param name="parameter"></param>
        private void ToVideoCommand(object parameter)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null && Model.SubEditorModel != null && Model.SubEditorModel is ClipEditorAVModel)
                {
                    // Tracing and switching happen only when the clip editor is in audio mode, so
                    // checking the video tab again while it is already active does nothing.
                    if ((Model.SubEditorModel as ClipEditorAVModel).bVideoMode == false)
                    {
                        UEIPCS.UEIPAdapter.Trace("Video tab", "Choose");
                        (Model.SubEditorModel as ClipEditorAVModel).SwitchMode(true);
                    }
                }
            }
        }

        /// <summary>
        /// switches to audio mode
        /// </summary>
        /// <param name="parameter"></param>
        private void ToAudioCommand(object parameter)
        {
            if (DataContext is MediaEditorModel)
            {
                MediaEditorModel Model = DataContext as MediaEditorModel;
                if (Model != null && Model.SubEditorModel != null && Model.SubEditorModel is ClipEditorAVModel)
                {
                    // Mirror of ToVideoCommand: the clip editor switches to audio only when it is
                    // currently in video mode.
                    if ((Model.SubEditorModel as ClipEditorAVModel).bVideoMode == true)
                    {
                        UEIPCS.UEIPAdapter.Trace("Audio tab", "Choose");
                        (Model.SubEditorModel as ClipEditorAVModel).SwitchMode(false);
                    }
                }
            }
        }

        void OnMediaContentMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click in the media content asks WPF to move keyboard focus to the first element in
            // this control's tab order.
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }
    }
}
