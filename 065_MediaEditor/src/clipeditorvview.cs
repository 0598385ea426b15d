using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using pp = Braveren.TaltaNia;
using Braveren.TaltaNia;

namespace MediaEditor
{
	public class ClipEditorVView : MediaEditorSubEditorView
	{
		/// <summary>
		/// Holds the last rendering time seen, so a repeated Rendering callback for the same frame
		/// is ignored.
		/// </summary>
		private TimeSpan _lastRender = new TimeSpan(0);

		int _cnt;
		private CropModel m_crop = null;
		private ImageCrop m_crop_effect = null;
		private CropFrame m_crop_overlay = null;

        public ILowerLibraryView V_LowerLibrary = null;

		/// <summary>
		/// called by Model.Shutdown(), after we have been removed from the app's xml tree.
		/// languages with GC should also clear bindings and set binding pointers null
		/// To ensure that it is made clear and safe to be GCed.
		/// </summary>
		public override void Shutdown()
        {
			// make sure we are not left over. MVC has problems dealing with multiple views with no models
            Braveren.AppFramework.MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubView_ClipEditorV");
			// The user control is checked for null because Shutdown can run after it has already
			// been released.
			if(_UserControl != null)
				Braveren.AppFramework.MemDebug.ShouldCollect(_UserControl, typeof(MediaEditorModel).Name, "SubViewControl_ClipEditorV");
			if (_Navigator != null)
				_Navigator.PnZ = null;	// break binding 

			// cancel image operator snapshot if need be before we destruct our models
			if (_FCModel.IsPreparingSnapshot)
			{
				_FCModel.IsPreparingSnapshot = false;
			}

			if (_UserControl != null)
			{
				// Drops the control's back reference to this view so neither object keeps the
				// other alive.
				_UserControl._View = null;
				_UserControl.DataContext = null;
				_UserControl.MainCanvas.Shutdown();
				BindingOperations.ClearAllBindings(_UserControl);
				// The hosted child views are detached so their elements can join another parent or
				// be collected.
				_UserControl.ucTimeline.Child = null;
                _UserControl.ucEffectLib.Child = null;
                _UserControl.InlayGrid.Children.Clear();

				(_UserControl.Resources["ucCompactLib"] as System.Windows.Controls.Border).Child = null;
				_UserControl = null;
			}


			V_LowerLibrary = null;

			_FCModel.KeyframeColorsPool = null;
			_FCModel.FxCategoriesList = null;
			_FCModel.FxCategoriesAddon = null;
			_FCModel.FxCategoriesMyEffectCompositions = null;

			// Unsubscribing from the base player and the model stops them from keeping this view
			// alive once it is discarded.
			if (_M_BaseCE != null)
				((INotifyPropertyChanged)_M_BaseCE).PropertyChanged -= OnBasePlayerPropertyChanged;
			_FCModel.PropertyChanged -= ModelPropertyChanged;
			base.Shutdown();
		}

		/// <summary>
		/// the name of this view type is used by a heirarchichal structure of modes
		/// to give the modes some persistent names 
		/// </summary>
		public override string ViewName { get {return "ClipEditor"; }}

		public ClipEditorVView() : base()
		{
            _UserControl = new ClipEditorVControl();
            (_UserControl as ClipEditorVControl)._View = this;
        }

        public ClipEditorAVModel TAU_Model { get { return _FCModel; } }

        ClipEditorVControl _UserControl;
        public ClipEditorAVModel _FCModel;

        public override IModel Model
        {
            set
            {
                // Unhooks the previous model before the base setter replaces it, so events from
                // the old model no longer reach this view.
                if (Model != null)
                {
                    _FCModel.PropertyChanged -= ModelPropertyChanged;
                }

                base.Model = value;

                if (Model != null)
                {
                    // A model that is not a ClipEditorAVModel leaves _FCModel null, and the next
                    // line throws.
                    _FCModel = Model as ClipEditorAVModel;
                    _FCModel.PropertyChanged += ModelPropertyChanged;
                }
                else
                {
                    _FCModel = null;
                }
            }
        }

        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // A null event argument counts as time zero, so after the first such call every
            // further null call returns early.
            TimeSpan now = e != null ? ((RenderingEventArgs)e).RenderingTime : new TimeSpan(0);
            if (_lastRender == now)
                return;

            _lastRender = now;
            _cnt++;
            // Only every tenth distinct rendering pass pushes an update; the other nine return
            // before touching the model.
            if (_cnt % 10 != 0)
                return;
            // Each update advances the position by 0.03, so ten updates move it by 0.3.
            _FCModel.Position += 0.03;

            // A new Random per call is seeded from the clock, so two calls close together can
            // produce the same levels.
            Random rnd = new Random();
            // Dividing by 1000.1 keeps each level below 1.0, since Next(1000) yields at most 999,
            // giving about 0.9989.
            _FCModel.AudioLevels = new AudioMeterLevels(rnd.Next(1000) / 1000.1, rnd.Next(1000) / 1000.1);

            double[] spectrum_data = new double[32];
            for (int i = 0; i < 32; ++i)
                spectrum_data[i] = rnd.Next(1000) / 1000.1;
            _FCModel.Spectrum = new AudioMeterLevels(spectrum_data);
            DebugLog.Traceln(0, 0, "faked status update");
        }

        protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.ModelPropertyChanged(sender, e);

			switch (e.PropertyName)
			{
				case "Is3DPlaybackMode":
					ClipEditorAVModel tau_AVModel = Model as ClipEditorAVModel;
					// The 3D playback mode uses a wider fit margin, so the pan and zoom fit area
					// shrinks when it is on.
					tau_AVModel.M_PanZoomModel.FitMargin = tau_AVModel.Is3DPlaybackMode ? _UserControl.PnzFitMargin3D : _UserControl.PnzFitMargin;
					break;

				case "PreviewFrame":

					// if we have a zoom view, show the preview frame image in that view
					if (_FCModel.ShowZoomViewer)
						_Navigator.SetNavigatorImage(_FCModel.PreviewFrame);

					break;

				case "IsPreparingSnapshot":
					Braveren.AppFramework.ISettings settings = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ISettings>();

					// A true value builds the crop effect, overlay and heads-up panel; a false
					// value tears them down and saves the aspect.
					if (_FCModel.IsPreparingSnapshot)
					{
						ClipEditorImgCropHeadsUp HU_Crop = new ClipEditorImgCropHeadsUp();

						// create and add an image operator and crop overlay to inlay
                        UIElement mc_inlay = _UserControl.InlayGrid as UIElement;
						m_crop_effect = new ImageCrop();
						m_crop_effect.PropertyChanged += CropEffectPropertyChanged;

                        m_crop_overlay = new Braveren.RenroTia.EditorComponents.ClipEditorComponents.CropFrame();
						// The overlay stays hidden until Init succeeds and its bindings are in
						// place, so it never shows at a stale position.
						m_crop_overlay.Visibility = Visibility.Hidden;

						// CropModel gets the shared pan and zoom calculator, so crop screen
						// coordinates follow the player's zoom.
						m_crop = new CropModel(m_crop_effect, _FCModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator);

						// watch for pnz changes, own it, 
						m_crop.PnZ.PropertyChanged += new PropertyChangedEventHandler(PnZ_PropertyChanged);

						m_crop_overlay.SetModel(m_crop);
						IView Player = FindView("BasePlayer", true);

						// need to use lower left as origin, just like 2d window coords, we reflect later for actual image
						if (m_crop_overlay.Init(m_crop_effect, _UserControl.MediaCanvas, Player.UIElement.FindName("Inlay") as UIElement))
						{
							// restore the last used aspect
							if (settings != null)
								m_crop_effect.CropAspectEnum = settings.ReadSettingInt("MediaEditor", "LastUsedSnapshotAspect", 0);

							// Seeds the screen rect before the bindings are created, so the
							// overlay appears with the right size and place at once.
							m_crop.DisplayScreenRect = (_FCModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect;
							_UserControl.MediaCanvas.Children.Add(m_crop_overlay);

							//bind crop overlay size to crop screen rect size 
							Binding myBinding = new Binding("DisplayScreenRect.Width");
							myBinding.Source = m_crop;
							m_crop_overlay.SetBinding(Canvas.WidthProperty, myBinding);

							myBinding = new Binding("DisplayScreenRect.Height");
							myBinding.Source = m_crop;
							m_crop_overlay.SetBinding(Canvas.HeightProperty, myBinding);

							// bind crop overlay position to crop rect position 
							myBinding = new Binding("DisplayScreenRect.X");
							myBinding.Source = m_crop;
							m_crop_overlay.SetBinding(Canvas.LeftProperty, myBinding);

							myBinding = new Binding("DisplayScreenRect.Y");
							myBinding.Source = m_crop;
							m_crop_overlay.SetBinding(Canvas.TopProperty, myBinding);

							// to brighten up if we are supposed to be on
							m_crop_overlay.Visibility = Visibility.Visible;
						}
						else
						{
							m_crop_overlay.Close();
						}

                        // The heads-up panel is attached even when Init fails, and then works
                        // against an overlay that is already closed.
                        HU_Crop.SetImagePresenter(mc_inlay, m_crop_overlay, m_crop_effect);
						HeadsUp.ParameterUI = HU_Crop;
					}
					else
					{
						// Teardown runs only if an overlay was created, so clearing the flag twice
						// does nothing.
						if (m_crop_overlay != null)
						{
							m_crop_overlay.Close();
							_UserControl.MediaCanvas.Children.Remove(m_crop_overlay);

							// cleanup
							m_crop.PnZ.PropertyChanged -= new PropertyChangedEventHandler(PnZ_PropertyChanged);
							m_crop = null;
							m_crop_overlay = null;

							// save settings
							if (settings != null && m_crop_effect != null)
								settings.WriteSettingInt("MediaEditor", "LastUsedSnapshotAspect", m_crop_effect.CropAspectEnum);
							m_crop_effect = null;

							HeadsUp.ParameterUI = null;
						}
					}
					break;

				case "ResetSnapshot":
					// reset it only

					if (m_crop_effect != null)
						m_crop_effect.Reset();
					break;

				case "ApplySnapshot":

					// only if we are exiting snapshot do we do it
					if (_FCModel.IsPreparingSnapshot)
					{
						// tell model to execute snapshot operator if we have one
						if (m_crop_effect != null)
						{
							// A unit size yields the crop rectangle as fractions of the image,
							// independent of pixel size.
							Rect image_rect = m_crop_effect.GetTargetRect(new Size(1,1), false);
							_FCModel.MakeSnapshot(image_rect);
						} 

						_FCModel.IsPreparingSnapshot = false;
					}
					break;
			}
		}

		/// <summary>
		/// Redraws the overlay whenever a crop effect property changes, so the frame matches the
		/// current crop values.
		/// </summary>
		void CropEffectPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Runs only while the effect is hooked up, and the effect's handler is never removed
			// on teardown.
			m_crop_overlay.InvalidateVisual();
		}


		public override System.Windows.FrameworkElement UIElement { get { return _UserControl; } }

		/// <summary>
		/// give the parent view a chance to create child views for its submodels
		/// 
		/// casting msg is one reason we may not have a view for a submodel
		/// 
		/// if our child view is a container that embeds multiple subviews, then
		/// it is responsible for creating and initializing them as it sees fit
		/// </summary>
		public override void CreateChildViews()
		{
			foreach (IModel m in Model.NestedModels)
			{
				// look for trans model
				if (m is ITransportModel || m is IRichLibraryModel || m is IMediaLibraryModel || m is IEffectsCollectionModel)
					continue;
				IView v = ModelViewManager.GetView(m, MvViewHint);
				if (v != null)
					AddNestedView(v);
			}
		}

        Braveren.AppFramework.WPF.IModel _M_Transport;
        Braveren.AppFramework.WPF.IModel _M_BaseCE;

        ImageNavigator _Navigator;

        /// <summary>
        /// init our ui based on the current model context by asking
        /// the model to prepare itself or its delegates to be ready to start using.
        /// containers of views need to initialize their nested views at this time
        /// </summary>
        /// <param name="info"></param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            _UserControl.DataContext = Model;
            (Model as ClipEditorAVModel).M_PanZoomModel.FitMargin = _UserControl.PnzFitMargin;

            // The zoom viewer comes from the main canvas resources, so it exists before it gets a
            // binding.
            _Navigator = _UserControl.MainCanvas.Resources["ZoomViewer"] as ImageNavigator;

            _Navigator.PnZ = (Model as ClipEditorAVModel).M_PanZoomModel.PnZCal as PanAndZoomCalculator;
            {
                Binding binding = new Binding();
                binding.Source = Model;
                binding.Path = new PropertyPath("ShowZoomViewer");
                binding.Converter = new BooleanToVisibilityConverter();
                // The binding is two-way, so hiding the navigator in the UI writes ShowZoomViewer
                // back to the model.
                binding.Mode = BindingMode.TwoWay;
                _Navigator.SetBinding(FrameworkElement.VisibilityProperty, binding);
            }
            _M_BaseCE = (Model as ClipEditorAVModel).M_BaseCE;
            ((INotifyPropertyChanged)_M_BaseCE).PropertyChanged += OnBasePlayerPropertyChanged;
            _M_Transport = (Model as ClipEditorAVModel).M_Transport;

            // get and init a player for our inlay canvas
            IView player = ModelViewManager.GetView(_M_BaseCE, MvViewHint);
            if (player != null)
			{
				_UserControl.InlayGrid.Children.Add(player.UIElement as UIElement);
			}

            #region Timeline
            // get and init a timeline for our timeline canvas
            IView timelineView = ModelViewManager.GetView(Model, new MvViewHint(MvExpertLevel.Expert, "timeline"));
            AddNestedView(timelineView);
            FrameworkElement timelineControl = timelineView.UIElement;
            _UserControl.ucTimeline.Child = timelineControl;
            timelineView.Initialize(new MVCInfo());
            #endregion

            if (_FCModel.M_EffectLib != null)
			{            
				IView vEffectLib = ModelViewManager.GetView(_FCModel.M_EffectLib, new MvViewHint(MvExpertLevel.Default, "horizontal"));
                if (vEffectLib != null)
                {
                    IHorizontalNavigatorView vHorizontalNavigator = vEffectLib as IHorizontalNavigatorView;
                    if (vHorizontalNavigator != null)
                    {
                        // The effect library is shown without drag and drop and without centering
                        // the selected item.
                        vHorizontalNavigator.IsCenteringSelectedItem = false;
                        vHorizontalNavigator.SupportDragAndDrop = false;
                    }

                    _UserControl.ucEffectLib.Child = vEffectLib.UIElement as FrameworkElement;
                    V_LowerLibrary = vEffectLib as ILowerLibraryView;
                }
            }
            
			if (_FCModel.M_CompactLibrary != null)
			{
				IView vCompactLib = ModelViewManager.GetView(_FCModel.M_CompactLibrary, new MvViewHint(MvExpertLevel.Default, "compact"));
				(vCompactLib as IRichLibraryView).VisibleParts = BrowserLayoutParts.SortButtons | BrowserLayoutParts.TabSelection | BrowserLayoutParts.ViewButtons;

				// get and init a viewer for the player
				FrameworkElement compactLib = vCompactLib.UIElement as FrameworkElement;
                
				(_UserControl.Resources["ucCompactLib"] as Border).Child = compactLib;
				vCompactLib.Initialize(new MVCInfo());
			}
        }

		void PnZ_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Both a content rect change and an original size change re-sync the crop overlay to
			// the displayed image.
			if (e.PropertyName == "ContentRect" || e.PropertyName == "OriginalContentSize")
			{
				if (m_crop != null)
					m_crop.DisplayScreenRect = m_crop.PnZ.ContentRect;
			}

		}

        private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IBasePlayerModel player = sender as IBasePlayerModel;
            switch (e.PropertyName)
            {
                case "IsFullScreen":
                    // Entering full screen puts the transport controls on the player as an
                    // overlay, and leaving removes them.
                    bool isFullScreen = player.IsFullScreen;

                    //Get the properly configured view, it is known to setting inlay visibility.
                    IBasePlayerView fullScreenPlayerView = FindView("BasePlayer", true) as IBasePlayerView;
                    if (isFullScreen && _M_Transport != null)
                    {
                        //The transport model may already be initialized.
                        IView transportView = ModelViewManager.GetView(_M_Transport, new MvViewHint(MvExpertLevel.Expert, "Inlay"));
                        // The transport view is initialized on every full-screen entry, even when
                        // it is already initialized.
                        transportView.Initialize(new MVCInfo());
                        fullScreenPlayerView.OverlayControlView = transportView;
                    }
                    else
                    {
                        fullScreenPlayerView.OverlayControlView = null;
                    }

                    break;
            }
        }

        /// <summary>
        /// Same logic as OnBasePlayerPropertyChanged, but the player view is looked up from the
        /// sender rather than by name.
        /// </summary>
        private void OnPanoramaPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IBasePlayerModel player = sender as IBasePlayerModel;
            switch (e.PropertyName)
            {
                case "IsFullScreen":
                    bool isFullScreen = player.IsFullScreen;

                    IBasePlayerView fullScreenPlayerView = ModelViewManager.GetView(player, MvViewHint) as IBasePlayerView;
                    if (isFullScreen && _M_Transport != null)
                    {
                        //The transport model may already be initialized.
                        IView transportView = ModelViewManager.GetView(_M_Transport, new MvViewHint(MvExpertLevel.Expert, "Inlay"));
                        transportView.Initialize(new MVCInfo());

                        fullScreenPlayerView.OverlayControlView = transportView;
                    }
                    else
                    {
                        fullScreenPlayerView.OverlayControlView = null;
                    }

                    break;
            }
        }
    }
}
