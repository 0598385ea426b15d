/*
 * Sub-editor view for the pan-and-zoom model. It owns a PanAndZoomControl, binds it to the model,
 * and fills it with a nested transport-controls view and, inside InlayGrid, the base player's
 * view. Model property changes decide which of the start, keyframes and end frames sits on top,
 * and whether the settings panel is enabled. Setting the model's FullScreen to true opens a
 * PanAndZoomFullScreenWindow with its own transport view. Closing that window resets FullScreen
 * and shuts that view down. Shutdown undoes what Initialize attached.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using ClipEditorComponents = Braveren.RenroTia.EditorComponents.ClipEditorComponents;
namespace MediaEditor
{
    public class PanAndZoomView : MediaEditorSubEditorView
    {
        /// <summary>
        /// Created in the constructor, so it exists before Initialize runs and is what UIElement
        /// returns.
        /// </summary>
        PanAndZoomControl                   _UserControl;

        PanAndZoomFullScreenWindow          _panAndZoomFullScreenWindow;
        /// <summary>
        /// Transport view made for the full-screen window. It is non-null only while that window is
        /// open and is shut down in OnFullScreenWindowClosed.
        /// </summary>
        IView                               _fullScreenTransportView;

        private IModel _M_BaseCE;
        private IModel _M_Transport;

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // Model comes from base.Initialize. Without one, the control gets no data context, no
            // transport view and no inlay.
            if (Model == null)
                return;

            _UserControl.DataContext                    = Model;

            // Initialize the transport controls.

            IView v = ModelViewManager.GetView((Model as PanAndZoomModel).TransportModel, new MvViewHint(MvExpertLevel.ExpertBeginner, "TransportControls"));
            // If no view is returned, the button holder stays empty. An ITransportView is limited
            // to the controls without audio before its element is placed.
            if (v != null)
            {
                if (v is ITransportView)
                    (v as ITransportView).Elements = TransportElements.TransportControlsWithoutAudio;
                AddNestedView(v);
                FrameworkElement e = v.UIElement;
                if (e != null)
                    _UserControl.ButtonsHolder.Child = e;
            }

            // The InlayGrid must have the basePlayer's inlay in it.
            _M_BaseCE = (Model as PanAndZoomModel).M_BaseCE;
            (_M_BaseCE as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(OnBasePlayerPropertyChanged);
            // The base player's view is requested with this view's own hint and added to
            // InlayGrid. The PropertyChanged subscription above is removed again in Shutdown.
            IView v2 = ModelViewManager.GetView(_M_BaseCE, base.MvViewHint);
            if (v2 != null)
                _UserControl.InlayGrid.Children.Add(v2.UIElement);

        }

        public override string ViewName
        {
            get { return "MediaPanAndZoomEditor"; }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _UserControl;
            }
        }

        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this,  typeof(MediaEditorModel).Name, "SubView_PanZoom");
            if (_UserControl != null)
            {
                MemDebug.ShouldCollect(_UserControl, typeof(MediaEditorModel).Name, "SubViewControl_PanZoom");
            }

            if (_UserControl != null)
            {
                // Removing the inlay releases the base player's element from this grid, since a
                // WPF element can have only one visual parent.
                _UserControl.InlayGrid.Children.Clear();
                _UserControl.DataContext = null;
                INotifyPropertyChanged baseNotifier = _M_BaseCE as INotifyPropertyChanged;
                if (baseNotifier != null)
                    baseNotifier.PropertyChanged -= OnBasePlayerPropertyChanged;
                _UserControl.EditorCanvas.Shutdown();
                BindingOperations.ClearAllBindings(_UserControl);
            }

            base.Shutdown();
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ModelPropertyChanged(sender, e);

            PanAndZoomModel m = Model as PanAndZoomModel;
            if (m == null)
                return;

            // Example in keyframes mode: all three frames drop to z-index 1. At clip start
            // StartFrame rises to 2, at DisplayDuration EndFrame rises, and anywhere else
            // KeyframesFrame rises. Outside keyframes mode the z-indices are left as they were.
            if (e.PropertyName == "Position" || e.PropertyName == "IsKeyframesMode")
            {
                if (_UserControl != null)
                {
                    if (m.IsKeyframesMode != 0)
                    {
                        Panel.SetZIndex(_UserControl.StartFrame, 1);
                        Panel.SetZIndex(_UserControl.KeyframesFrame, 1);
                        Panel.SetZIndex(_UserControl.EndFrame, 1);
                        if (m.PositionInClip.Seconds == 0) // start 帧时间 = 0
                        {
                            Panel.SetZIndex(_UserControl.StartFrame, 2);
                        }
                        else if (m.PositionInClip == m.DisplayDuration)  // end 帧
                        {
                            Panel.SetZIndex(_UserControl.EndFrame, 2);
                        }
                        else
                        {
                            Panel.SetZIndex(_UserControl.KeyframesFrame, 2);
                        }
                    }

                    // The settings panel is editable unless start/end keyframe mode is on and the
                    // position lies between the ends.
                    UIElement sp = _UserControl.SettingsPanel;
                    if (sp != null)
                        sp.IsEnabled = m.IsKeyframesStartEndMode == 0 || m.PositionAtStartOrEnd;
                }
            }

            // Only the change to true opens a window. The reset to false from
            // OnFullScreenWindowClosed falls through here.
            if (e.PropertyName == "FullScreen" && m.FullScreen)
            {
                OpenFullScreenWindow();
            }
        }

        public PanAndZoomView()
        {
            using (GBMess mess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "PanAndZoomView()"))
            {
                ResDebug.wPrintf(ClipEditorComponents.RD.User, ClipEditorComponents.RD.ImgModelMessage, "PanAndZoomView::PanAndZoomView\n");
                _UserControl = new PanAndZoomControl();
            }
        }
        #region Disposable

        /// <summary>
        /// The finalizer only writes a debug trace and releases nothing.
        /// </summary>
        ~PanAndZoomView()
        {
            ResDebug.wPrintf(ClipEditorComponents.RD.User, ClipEditorComponents.RD.ImgModelMessage, "PanAndZoomView::~PanAndZoomView\n");
        }
        #endregion

        #region Internal        
        /// <summary>
        /// No window is opened when there is no pan-and-zoom model or it has no TransportModel. The
        /// Closed handler is hooked before Show, so any close after showing reaches the cleanup.
        /// The window is shown non-modally with the model as its data context.
        /// </summary>
        private void OpenFullScreenWindow()
        {
            PanAndZoomModel mdl = Model as PanAndZoomModel;
            if (mdl == null || mdl.TransportModel == null)
                return;

            _panAndZoomFullScreenWindow = new PanAndZoomFullScreenWindow();
            _panAndZoomFullScreenWindow.Closed += OnFullScreenWindowClosed;
            
            // Initialize the transport controls; they are kept until the window closes.
            _fullScreenTransportView = ModelViewManager.GetView(mdl.TransportModel, new MvViewHint(MvExpertLevel.ExpertBeginner, "Inlay"));
            if (_fullScreenTransportView != null)
                _fullScreenTransportView.Initialize(default(MVCInfo));

            _panAndZoomFullScreenWindow.DataContext = mdl;
            _panAndZoomFullScreenWindow.Show();
        }

        /// <summary>
        /// Setting FullScreen back to false lets a later true value open a new window. The handler
        /// is removed from the closed window and the transport view is shut down, so neither
        /// outlives the window.
        /// </summary>
        private void OnFullScreenWindowClosed(object sender, EventArgs e)
        {
            if (Model is PanAndZoomModel)
                (Model as PanAndZoomModel).FullScreen = false;
            _panAndZoomFullScreenWindow.Closed -= OnFullScreenWindowClosed;
            _panAndZoomFullScreenWindow = null;
            if (_fullScreenTransportView != null)
            {
                _fullScreenTransportView.Shutdown();
                _fullScreenTransportView = null;
            }
        }

        #region FullScreenWindow
        private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion

        #endregion
    }
}
