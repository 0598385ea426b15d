/*
 * Editor view that hosts Motion3DTrackEditorControl and turns the model's nested models into child
 * views. Setting Model moves the control's PropertyChanged subscription to the new model and sets
 * the control's DataContext. Initialize adds the transport controls, sets the pan/zoom fit margin,
 * restores the saved browser/inlay column split and listens to the preview player.
 * CreateChildViews builds the library browser, bottom bar and inlay player views, and Shutdown
 * undoes the subscriptions and child assignments and saves the split.
 */
using System.Windows;
using System.ComponentModel;

using Braveren.AppFramework;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using Braveren.RenroTia.ElromexTools;

namespace Motion3DTrackEditor
{
    class Motion3DTrackEditorView : EditorView{
		IProjectSettingsInspectorControlPanelModel _projectsettings; // do not dispose, this is a service
		public IProjectSettingsInspectorControlPanelModel ProjectSettings 
		{
			get
			{
				return _projectsettings;
			}
		}

		Motion3DTrackEditorControl _uiElement;
        Motion3DTrackEditorModel _model;
        IMediaLibraryView _mediaLibraryView;

        public Motion3DTrackEditorView()
        {
            using ( new GBMess( DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorView::Motion3DTrackEditorView ()" ) )
            {
                _uiElement = new Motion3DTrackEditorControl();
            }
        }

		public override FrameworkElement UIElement {get{return _uiElement;}}
		public override string ViewName {get{return "Motion3DTrack Editor";}}

		public override IModel Model
		{
			set
			{
                using ( new GBMess( DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorView::Model::set ()" ) )
                {
					// The base setter runs first so that reading Model below returns the new
					// value.
					base.Model = value;
					// Unsubscribing the old model stops the control from receiving changes from a
					// model that is no longer shown; a model that is not a
					// Motion3DTrackEditorModel leaves _model null and nothing subscribed.
					if (_model != null)
						_model.PropertyChanged -= _uiElement.OnModelPropertyChanged;
					_model = Model as Motion3DTrackEditorModel;
					if (_model != null)
						_model.PropertyChanged += _uiElement.OnModelPropertyChanged;
					_uiElement.DataContext = Model;
				}
            }
		}

        public override void Initialize( MVCInfo info )
        {
            using ( new GBMess( DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorView::Initialize" ) )
            {
                base.Initialize( info );

                // Transport controls are placed in ButtonsHolder only when a preview model exists
                // and the view manager returns a view for its transport model.
                if ( ( ( Motion3DTrackEditorModel ) Model ).PreviewModel != null )
                {
                    // Create Player
                    var model = ( ( ( Motion3DTrackEditorModel ) Model ).PreviewModel ).M_Transport;
                    var control = ModelViewManager.GetView( model, new MvViewHint( MvExpertLevel.Advanced, "TransportControls" ) );
                    if ( control != null )
                    {
                        control.Initialize( this.MVCInfo );
                        this.AddNestedView( control );
                        if ( control is ITransportView )
                        {
                            var trv = control as ITransportView;
                            // Restricts the transport view to the TransportElements.Range set.
                            trv.Elements = TransportElements.Range;
                        }

                        var uiElement = control.UIElement;
                        if ( uiElement != null )
                        {
                            this._uiElement.ButtonsHolder.Child = uiElement;
                        }
                    }
                }

                if ( _model.PanZoomModel != null )
                    _model.PanZoomModel.PnZCal.FitMargin = new Thickness( 10, 10, 10 + this._uiElement.SettingsColumn.MinWidth, 20 );


                ISettings settings = PublicInterface.Get<ISettings>();
                if ( settings != null )
                {
                    // The stored value is the browser column's share of the two star columns, so
                    // 0.3 gives star widths 0.3 and 0.7; the default 0, or any value not strictly
                    // between 0 and 1, keeps the XAML widths.
                    double width = settings.ReadSettingDouble( "Motion3DTrackEditorView", "BrowserWidth", 0 );
                    if ( width > 0 && width < 1 )
                    {
                        _uiElement.BrowserColumn.Width = new GridLength( width, GridUnitType.Star );
                        _uiElement.InlayColumn.Width = new GridLength( 1 - width, GridUnitType.Star );
                    }
                }

                var playerModel = ( ( Motion3DTrackEditorModel ) Model ).PreviewModel;

                // Removed again in Shutdown through the same PreviewModel.
                playerModel.PropertyChanged += OnBasePlayerPropertyChanged;

                _projectsettings = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

                // Shutdown clears this back-reference before the view is torn down.
                this._uiElement.View = this;
            }
        }

        public override void Shutdown()
        {
            // Debug code to track memory leaks.
            MemDebug.ShouldCollect( this, nameof( Motion3DTrackEditorModel ), nameof( Motion3DTrackEditorView ) );
            MemDebug.ShouldCollect( _uiElement, nameof( Motion3DTrackEditorModel ), nameof( Motion3DTrackEditorControl ) );

            _projectsettings = null;
            // Drop these references here to help reduce potential ref cycles.
            this._uiElement.View = null;

            var playerModel = ( ( Motion3DTrackEditorModel ) Model ).PreviewModel;
            // Mirrors the subscription made in Initialize.
            playerModel.PropertyChanged -= OnBasePlayerPropertyChanged;

            // The library view is set only when CreateChildViews found a rich library model that
            // is also an IMediaLibraryView.
            if ( _mediaLibraryView != null )
            {
                _mediaLibraryView.ItemPlayStarting -= OnItemPlayStarting;
                _uiElement.BrowserBorder.Child = null;
            }
            _mediaLibraryView = null;

            _uiElement.EditorBottomBar.Child = null;


            _uiElement.EditorCanvas.Shutdown();

            //save the settings
            ISettings settings = PublicInterface.Get<ISettings>();
            if ( settings != null )
            {
                // Saves the browser share of the two star columns, which Initialize reads back as a
                // fraction of 1 for the inlay column.
                double total = _uiElement.BrowserColumn.Width.Value + _uiElement.InlayColumn.Width.Value;
                // For example, star widths 1 and 3 store 0.25, and a zero total stores 0, which
                // Initialize then ignores.
                double width = total > 0 ? _uiElement.BrowserColumn.Width.Value / total : 0;
                settings.WriteSettingDouble( "Motion3DTrackEditorView", "BrowserWidth", width );
            }

            this._uiElement.ButtonsHolder.Child = null;

            // The base shutdown runs last, after the child UI has been detached from the control.
            base.Shutdown();

        }

        public override void CreateChildViews()
        {
            using ( new GBMess( DebugUser.Perf.Misc.OpenEditor, "Motion3DTrackEditorView::CreateChildViews" ) )
            {
                Motion3DTrackEditorModel model = Model as Motion3DTrackEditorModel;
                // If the model is not a Motion3DTrackEditorModel, no child views are created.
                if ( model == null )
                    return;

                    foreach ( var nestedModel in Model.NestedModels )
                {
                    if ( nestedModel != null )
                    {
                        // A rich library model becomes the compact browser in BrowserBorder and is
                        // initialized with a fresh MVCInfo rather than this view's; nested models
                        // of none of the three handled kinds are skipped.
                        if ( nestedModel is IRichLibraryModel )
                        {
                            var childView = ModelViewManager.GetView(
                                nestedModel,
                                new MvViewHint( MvExpertLevel.Novice, "compact" ) );

                            childView.Initialize( new MVCInfo() );

                            _mediaLibraryView = childView as IMediaLibraryView;
                            if ( _mediaLibraryView != null )
                                _mediaLibraryView.ItemPlayStarting += OnItemPlayStarting;

                            this.AddNestedView( childView );

                            FrameworkElement uiElement = childView.UIElement;

                            _uiElement.BrowserBorder.Child = uiElement;
                        }
                        else
                        {
                            if ( nestedModel is IEditorBottomBarModel )
                            {
                                // The bottom bar model receives the editor's pan/zoom model before
                                // its view is created; unlike the other child views, this one is
                                // not initialized here.
                                _model.EditorBottomBarModel.PanZoomModel = _model.PanZoomModel;

                                IView childView = ModelViewManager.GetView( nestedModel, new MvViewHint() );
                                this.AddNestedView( childView );
                                _uiElement.EditorBottomBar.Child = childView.UIElement;

                            }
                            // This is a separate check rather than an else branch, so a model
                            // matching both kinds gets both views.
                            if ( nestedModel is PreviewMediaPlayerModel )
                            {
                                IView childView = ModelViewManager.GetView(
                                    nestedModel,
                                    new MvViewHint( MvExpertLevel.Novice, "Inlay" ) );

                                childView.Initialize( new MVCInfo() );

                                this.AddNestedView( childView );
                                // The player view is appended to InlayGrid's children, unlike the
                                // other views, which replace a single child.
                                _uiElement.InlayGrid.Children.Add( childView.UIElement );

                            }
                        }
                    }
                }
            }
        }

        void OnItemPlayStarting( object sender, BrowserItemPlayEventArgs e )
        {
        }

        void OnBasePlayerPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            IPreviewMediaPlayerModel playerModel = sender as IPreviewMediaPlayerModel;

            // Only IsFullScreen changes are handled. Entering full screen with a transport model
            // attaches a newly created Inlay transport view as the base player's overlay. Any
            // other state clears the overlay.
            if ( e.PropertyName == "IsFullScreen" )
            {
                var isFullScreen = playerModel.M_Player.IsFullScreen;

                // Get BasePlayerView in order to add or remove the outlay play control
                var basePlayerView = FindView( "BasePlayer", true ) as IBasePlayerView;

                if ( isFullScreen && playerModel.M_Transport != null )
                {
                    var inlayView = ModelViewManager.GetView(
                        playerModel.M_Transport,
                        new MvViewHint( MvExpertLevel.Advanced, "Inlay" ) );

                    // A fresh view is created and initialized on every switch into full screen.
                    inlayView.Initialize( new MVCInfo() );

                    basePlayerView.OverlayControlView = inlayView;
                }
                else
                {
                    basePlayerView.OverlayControlView = null;
                }
            }
        }

    }
}
