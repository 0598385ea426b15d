/*
 * Hosts the montage template editor control and links it to its model and to nested views. The
 * constructor creates the control, selects the rectangle shape tool and forwards the timeline
 * panel's trim events to the model as section start and duration updates. The Model setter moves
 * the control's property-change subscription to the new model and makes that model the data
 * context. Initialize places the transport controls, sets pan-zoom fitting and restores the saved
 * browser column width. CreateChildViews builds the library, bottom bar and preview inlay views
 * from nested models, and Shutdown detaches the handlers and child views again and saves the
 * browser width.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace MontageTemplateEditor
{
    public class MontageTemplateEditorView : EditorView
    {
        IProjectSettingsInspectorControlPanelModel _projectsettings;

        public IProjectSettingsInspectorControlPanelModel ProjectSettings
        {
            get { return _projectsettings; }
        }
        
        private MontageTemplateEditorControl _uiElement;

        private MontageTemplateEditorModel _model;
        private IMediaLibraryView _mediaLibraryView;

        public MontageTemplateEditorView()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MontageTemplateEditorView::MontageTemplateEditorView()"))
            {
                _uiElement = new MontageTemplateEditorControl();
                
                // New shapes drawn on the motion canvas default to rectangles.
                _uiElement.motionCanvas.Tool = ShapeToolType.Rectangle;

                // set up trim events
                _uiElement.TimelinePanel.StartChangedEvent += TimelinePanelStartChanged;
                _uiElement.TimelinePanel.DurationChangedEvent += TimelinePanelDurationChanged;
                _uiElement.TimelinePanel.StartAndDurationChangedEvent += TimelinePanelOnStartAndDurationChanged;
            }
        }

        /// <summary>
        /// GetTimeLineItemIndex
        /// </summary>
        /// <param name="Element"></param>
        /// <returns></returns>
        private int GetTimeLineItemIndex(TimelineItem Element)
        {
            // The index is stepped twice per pass, so children are visited at positions 0, 2, 4
            // and so on; the position found is the index passed to the model, and -1 means no
            // visited child matches.
            for (int i = 0; i < this._uiElement.TimelinePanel.Children.Count; i++, i++)
            {
                if (this._uiElement.TimelinePanel.Children[i] == Element)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// TimelinePanelStartChanged
        /// </summary>
        /// <param name="Element"></param>
        /// <param name="NewStart"></param>
        /// <param name="DeltaTime"></param>
        /// <param name="SimulateOn"></param>
        private void TimelinePanelStartChanged(TimelineItem Element, double NewStart, double DeltaTime, bool SimulateOn)
        {
            // Nothing is updated when the model is not a montage template model or the item is not
            // found.
            MontageTemplateEditorModel model = this.Model as MontageTemplateEditorModel;

            if (model == null)
                return;

            int Index = GetTimeLineItemIndex(Element);

            if (Index == -1)
                return;

            model.UpdateSectionStart(Index, (MTime)NewStart, SimulateOn);
        }

        private void TimelinePanelDurationChanged(TimelineItem Element, double TimeChange, double NewDuration, bool SimulateOn)
        {
            // Same lookup as for a start change; only the new duration reaches the model here, and
            // TimeChange is not passed on.
            MontageTemplateEditorModel model = this.Model as MontageTemplateEditorModel;

            if (model == null)
                return;

            int Index = GetTimeLineItemIndex(Element);

            if (Index == -1)
                return;

            model.UpdateSectionDuration(Index, (MTime)NewDuration, SimulateOn);
        }
        
        private void TimelinePanelOnStartAndDurationChanged(TimelineItem Element, double TimeChange, double NewStart, double NewDuration, bool SimulateOn)
        {
            // Start and duration are sent in one model call instead of two separate updates.
            MontageTemplateEditorModel model = this.Model as MontageTemplateEditorModel;

            if (model == null)
                return;

            int Index = GetTimeLineItemIndex(Element);

            if (Index == -1)
                return;

            model.UpdateSectionStartAndDuration(Index, (MTime)NewStart, (MTime)NewDuration, SimulateOn);
        }

        public override FrameworkElement UIElement
        {
            get { return _uiElement; }
        }

        public override string ViewName
        {
            get { return "Montage Template Editor"; }
        }

        public override Braveren.AppFramework.WPF.IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MontageTemplateEditorView::Model::set()"))
                {
                    // The old model is unsubscribed before _model is replaced, so the control
                    // stops receiving property changes from a model it no longer shows.
                    base.Model = value;

                    if (_model != null)
                    {
                        _model.PropertyChanged -= _uiElement.OnModelPropertyChanged;
                    }

                    _model = this.Model as MontageTemplateEditorModel;

                    if (_model != null)
                    {
                        _model.PropertyChanged += _uiElement.OnModelPropertyChanged;
                    }

                    // The control binds to whatever model is set, even one that is not a montage
                    // template model, while the subscription above only exists for a montage
                    // template model.
                    _uiElement.DataContext = this.Model;
                }
            }
        }

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MontageEditorView::Initialize"))
            {
                base.Initialize(info);

                // The transport view is created only when the model has a preview player, and it
                // is placed in the buttons holder only if it provides a UI element.
                if ((this.Model as MontageTemplateEditorModel).PreviewModel != null)
                {
                    IModel transportModel = (this.Model as MontageTemplateEditorModel).PreviewModel.M_Transport;

                    IView transportView = ModelViewManager.GetView(transportModel, new MvViewHint(MvExpertLevel.Verbose, "TransportControls"));
                    if (transportView != null)
                    {
                        transportView.Initialize(this.MVCInfo);
                        this.AddNestedView(transportView);

                        //  Set Elements
                        if (transportView is ITransportView)
                        {
                            (transportView as ITransportView).Elements = (TransportElements)(TransportElements.eTransportHome|TransportElements.StepBackward|TransportElements.Backward|TransportElements.Stop|TransportElements.Play|TransportElements.StepForward|TransportElements.eTransportEnd);
                        }

                        FrameworkElement container = transportView.UIElement;

                        if (container != null)
                        {
                            this._uiElement.ButtonsHolder.Child = container;
                        }
                    }
                }

                if (this._model.PanZoomModel != null)
                {
                    // The pan-zoom view fits its content with a 10-unit margin on every side.
                    this._model.PanZoomModel.PnZCal.ZoomMode = ZoomModes.Fit;
                    this._model.PanZoomModel.PnZCal.FitMargin = new Thickness(10, 10, 10, 10);
                }

                ISettings settings = PublicInterface.Get<ISettings>();

                if (settings != null)
                {
                    // A stored width of 0, which is also the default when no value is saved, keeps
                    // the layout as defined; any other value splits the two columns by star
                    // weight, for example 0.3 gives the browser 0.3* and the inlay 0.7*.
                    double notWidth = settings.ReadSettingDouble("MontageTemplateEditorView", "BrowserWidth", 0.0f);

                    if (notWidth != 0.0f)
                    {
                        _uiElement.BrowserColumn.Width = new GridLength(notWidth, GridUnitType.Star);
                        _uiElement.InlayColumn.Width = new GridLength(1 - notWidth, GridUnitType.Star);
                    }
                }

                IPreviewMediaPlayerModel playerModel = (this.Model as MontageTemplateEditorModel).PreviewModel;

                if (playerModel != null)
                    playerModel.PropertyChanged += OnBasePlayerPropertyChanged;

                // Project settings are looked up once here and released in Shutdown.
                _projectsettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

                _uiElement.View = this;
            }
        }

        /// <summary>
        /// Undoes Initialize and CreateChildViews: it removes the player and library handlers,
        /// clears the hosted child elements and writes the browser column width back so Initialize
        /// can restore it later.
        /// </summary>
        public override void Shutdown()
        {
            MemDebug.ShouldCollect(this, typeof(MontageTemplateEditorModel).Name, "MontageTemplateEditorView");
            MemDebug.ShouldCollect(_uiElement, typeof(MontageTemplateEditorModel).Name, "MontageTemplateEditorControl");

            _projectsettings = null;
            _uiElement.View = null;

            IPreviewMediaPlayerModel playerModel = (this.Model as MontageTemplateEditorModel).PreviewModel;

            if (playerModel != null)
                playerModel.PropertyChanged -= OnBasePlayerPropertyChanged;

            if (_mediaLibraryView != null)
            {
                _mediaLibraryView.ItemPlayStarting -= OnItemPlayStarting;
                this._uiElement.BrowserBorder.Child = null;
            }

            _mediaLibraryView = null;

            this._uiElement.EditorBottomBar.Child = null;

            ISettings settings = PublicInterface.Get<ISettings>();

            if (settings != null)
            {
                // The stored value is the column's width number, which after a restore is the star
                // weight set in Initialize.
                double notWidth = this._uiElement.BrowserColumn.Width.Value;
                settings.WriteSettingDouble("MontageTemplateEditorView", "BrowserWidth", notWidth);
            }

            this._uiElement.ButtonsHolder.Child = null;

            base.Shutdown();
        }

        public override void CreateChildViews()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "MontageTemplateEditorView::CreateChildViews"))
            {
                // The nested models are read through the base Model; a model that is not a montage
                // template model creates no child views.
                MontageTemplateEditorModel Model = this.Model as MontageTemplateEditorModel;

                if (Model == null)
                    return;

                foreach (Model nestedModel in this.Model.NestedModels)
                {
                    if (nestedModel != null)
                    {
                        if (nestedModel is IRichLibraryModel)
                        {
                            // The library model gets the compact view, which fills the browser
                            // border and has its play-start event hooked until Shutdown.
                            IView libraryView = ModelViewManager.GetView(nestedModel, new MvViewHint(MvExpertLevel.Novice, "compact"));
                            libraryView.Initialize(new MVCInfo());

                            this._mediaLibraryView = libraryView as IMediaLibraryView;

                            if (_mediaLibraryView != null)
                            {
                                _mediaLibraryView.ItemPlayStarting += OnItemPlayStarting;
                            }

                            AddNestedView(libraryView);

                            FrameworkElement container = libraryView.UIElement;
                            this._uiElement.BrowserBorder.Child = container;
                        }
                        else
                        {
                            if (nestedModel is IEditorBottomBarModel)
                            {
                                // The bottom bar shares the editor's pan-zoom model, and it is
                                // assigned before the bottom bar view is created.
                                _model.EditorBottomBarModel.PanZoomModel = _model.PanZoomModel;

                                IView view = ModelViewManager.GetView(nestedModel);
                                this.AddNestedView(view);
                                this._uiElement.EditorBottomBar.Child = view.UIElement;
                            }

                            if (nestedModel is PreviewMediaPlayerModel)
                            {
                                // The preview player's inlay view is added to the inlay grid next
                                // to what the grid already holds.
                                IView view = ModelViewManager.GetView(nestedModel, new MvViewHint(MvExpertLevel.Novice, "Inlay"));
                                view.Initialize(new MVCInfo());
                                AddNestedView(view);
                                this._uiElement.InlayGrid.Children.Add(view.UIElement);
                            }
                        }
                    }
                }
            }
        }

        private void OnItemPlayStarting(object sender, BrowserItemPlayEventArgs e)
        {

        }

        /// <summary>
        /// When the player enters full screen, a transport inlay view is created and shown as the
        /// base player's overlay; leaving full screen removes the overlay.
        /// </summary>
        private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IPreviewMediaPlayerModel playerModel = sender as IPreviewMediaPlayerModel;

            if (e.PropertyName == "IsFullScreen")
            {
                bool isFull = playerModel.M_Player.IsFullScreen;

                IBasePlayerView basePlayerView = FindView("BasePlayer", true) as IBasePlayerView;

                if (isFull && playerModel.M_Transport != null)
                {
                    IView transportInlayView = ModelViewManager.GetView(playerModel.M_Transport, new MvViewHint(MvExpertLevel.Verbose, "Inlay"));
                    transportInlayView.Initialize(new MVCInfo());
                    basePlayerView.OverlayControlView = transportInlayView;
                }
                else
                {
                    basePlayerView.OverlayControlView = null;
                }
            }
        }
    }
}
