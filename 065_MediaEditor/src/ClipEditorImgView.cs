/*
 * Hosts an image-editing sub-editor view: it binds a WPF control to a clip-editor model and to the
 * nested ImagePresenterModel, then turns model property changes into UI work. Depending on the
 * property, that work is enhance overlays, a before/after split pane, an operation-specific
 * heads-up panel or a full-screen preview. One handler, ModelPropertyChanged, receives events from
 * both models, and the cached presenter model (ipm) is shared by the split pane, the navigator and
 * the ease-in animation. The Model setter has to run before Initialize, because Initialize hands
 * ipm.PnZ to the navigator. Pixel and position updates from the main presenter and from any split
 * presenter feed the RGB panel and the active overlays. Shutdown detaches handlers, clears the
 * hosted children and nulls the control, so the view is not usable afterwards.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Input;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.Api;

namespace MediaEditor
{
    public class ClipEditorImgView : MediaEditorSubEditorView
    {
        /// <summary>
        /// Overlay drawn on the main presenter's canvas while the model's Enhancing flag is true;
        /// null otherwise.
        /// </summary>
        EnhanceOverlay _EnhanceOverlay = null;
        /// <summary>
        /// Overlay for the split presenter, created only while both enhancing and a split pane
        /// exist.
        /// </summary>
        EnhanceOverlay _SplitEnhanceOverlay = null;
        ClipEditorImgControl _UserControl = null;
        ImageNavigator _Navigator = null;
        /// <summary>
        /// Storyboard built by DoEaseIn that moves the ease-in image and fades in the presenter
        /// grid.
        /// </summary>
        Storyboard _EasinStory = null;
        /// <summary>
        /// Set once DoEaseIn runs, so CanStartEaseIn returns false afterwards and the animation
        /// plays at most once per view.
        /// </summary>
        bool bEaseInStarted = false;
        IView _V_BaseCE = null;
        IView _imgPresenterView = null;
        /// <summary>
        /// Presenter model found inside the assigned model; it is the source of PnZ, images and
        /// user operations for every feature here.
        /// </summary>
        ImagePresenterModel ipm = null;
        /// <summary>
        /// FitMargin captured when the model is assigned, restored by DestroySplitImagePresenter
        /// after a split pane changed it.
        /// </summary>
        Thickness _orgPnZMargin;
        /// <summary>
        /// Second presenter shown beside or above the main one while a split mode is active; null
        /// when no split exists.
        /// </summary>
        ImagePresenter _SplitPresenter = null;
        /// <summary>
        /// Screen rectangle the ease-in starts from; Rect.Empty disables the ease-in and keeps the
        /// presenter visible from the start.
        /// </summary>
        Rect _EaseInStartRect = Rect.Empty;

        /// <summary>
        /// Open full-screen window, kept so its Closed handler can be removed when it closes.
        /// </summary>
        ImageFullScreenWindow ifsw = null;

        public ClipEditorImgView()
        {
            // The control is created here, before any model is assigned, so the Model setter can
            // set its DataContext.
            _UserControl = new ClipEditorImgControl();    
        }

        // Override from IView
        public override string ViewName { get { return "ImageEditor"; } }

        // Override from IView
        public override IModel Model
        {
            set
            {
                // Handlers are removed from the old presenter model and the old model before
                // reassignment, so a replaced model no longer drives this view.
                if (null != ipm)
                { ipm.PropertyChanged -= ModelPropertyChanged; }

                ipm = null;

                if (null != base.Model)
                { base.Model.PropertyChanged -= ModelPropertyChanged; }

                base.Model = value;

                if (null != _UserControl)
                { _UserControl.DataContext = value; }

                // base.Model is read back after assignment, so a null value leaves the view with
                // no subscriptions and ipm null.
                if (null != base.Model)
                { 
                    base.Model.PropertyChanged += ModelPropertyChanged;
                    // Only an ImagePresenterModel result is kept; any other result, or none,
                    // leaves ipm null, and later features that test ipm stay inactive.
                    IModel me = value.FindModel(typeof(ImagePresenterModel), false);
                    if (me is ImagePresenterModel)
                    {
                        ipm = me as ImagePresenterModel;
                        ipm.PropertyChanged += ModelPropertyChanged;
                        _orgPnZMargin = ipm.PnZ.FitMargin;
                    }
                }
            }
        }

        // Override from MediaEditorSubEditorView
        protected override void ModelPropertyChanged(object sender, PropertyChangedEventArgs a)
        {
            // Events from the clip model and from the presenter model arrive here, because the
            // setter subscribes this one handler to both.
            if (sender is ClipEditorImgModel)
            {
                base.ModelPropertyChanged(sender, a);
                ClipEditorImgModel cm = sender as ClipEditorImgModel;

                if (a.PropertyName == "Enhancing")
                {
                    // True creates overlays on the main presenter and, if a split pane exists, on
                    // it too; false closes and drops both.
                    if ((sender as ClipEditorImgModel).Enhancing)
                    {
                        _EnhanceOverlay = new EnhanceOverlay();
                        _EnhanceOverlay.Init((_imgPresenterView.UIElement as ImagePresenter).TheCanvas,
                            cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator,
                            cm.EffectEditor);
                        if (_SplitPresenter != null)
                        {
                            _SplitEnhanceOverlay = new EnhanceOverlay();
                            _SplitEnhanceOverlay.Init(_SplitPresenter.TheCanvas,
                             cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator,
                                cm.EffectEditor);
                        }
                    }
                    else
                    {
                        _EnhanceOverlay.Close();
                        _EnhanceOverlay = null;
                        if (_SplitEnhanceOverlay != null)
                        {
                            _SplitEnhanceOverlay.Close();
                            _SplitEnhanceOverlay = null;
                        }
                    }
                }
                else if (a.PropertyName == "SplitVertical2WindowsActive")
                {
                    // Grid lengths are built from strings: "*" fills the rest, a number is a fixed
                    // size in device-independent units, "0" collapses the track.
                    GridLengthConverter gdc = new GridLengthConverter();

                    if (cm.Split2WindowsActive)
                    {
                        // In the vertical split the presenter's fit margin is cleared; the split
                        // copy goes in row 0 across three columns, row 1 is a 5-unit gap, and the
                        // main presenter stays in row 2.
                        ipm.PnZ.FitMargin = new Thickness(0, 0, 0, 0);
                        CreateSplitImagePresenter();
                        // CreateSplitImagePresenter leaves _SplitPresenter null when ipm is null,
                        // so the layout is not touched in that case.
                        if (null == _SplitPresenter)
                            return;

                        _UserControl.ImagePresenterSplitGrid.RowDefinitions[0].Height = (GridLength)gdc.ConvertFromString("*");
                        _UserControl.ImagePresenterSplitGrid.RowDefinitions[1].Height = (GridLength)gdc.ConvertFromString("5");
                        Grid.SetColumn(_SplitPresenter, 0);
                        Grid.SetRow(_SplitPresenter, 0);
                        Grid.SetColumnSpan(_SplitPresenter, 3);
                        _UserControl.ImagePresenterSplitGrid.Children.Add(_SplitPresenter);
                    }
                    else
                    {
                        // Turning the split off collapses row 0 and the gap row, leaving only the
                        // main presenter's row.
                        _UserControl.ImagePresenterSplitGrid.RowDefinitions[0].Height = (GridLength)gdc.ConvertFromString("0");
                        _UserControl.ImagePresenterSplitGrid.RowDefinitions[1].Height = (GridLength)gdc.ConvertFromString("0");
                        _UserControl.ImagePresenterSplitGrid.Children.Remove(_SplitPresenter);
                        DestroySplitImagePresenter();
                    }
                }
                else if (a.PropertyName == "SplitHorizontal2WindowsActive")
                {
                    GridLengthConverter gdc = new GridLengthConverter();

                    if (cm.Split2WindowsActive)
                    {
                        // In the horizontal split the fit margin reserves BeforeGrid.Height at the
                        // top for the before/after labels; the split copy goes in column 0 across
                        // three rows and column 1 is a 5-unit gap.
                        ipm.PnZ.FitMargin = new Thickness(0, _UserControl.BeforeGrid.Height, 0, 0);
                        CreateSplitImagePresenter();
                        if (null == _SplitPresenter)
                            return;

                        _UserControl.ImagePresenterSplitGrid.ColumnDefinitions[0].Width = (GridLength)gdc.ConvertFromString("*");
                        _UserControl.ImagePresenterSplitGrid.ColumnDefinitions[1].Width = (GridLength)gdc.ConvertFromString("5");
                        Grid.SetColumn(_SplitPresenter, 0);
                        Grid.SetRow(_SplitPresenter, 0);
                        Grid.SetRowSpan(_SplitPresenter, 3);
                        _UserControl.ImagePresenterSplitGrid.Children.Add(_SplitPresenter);
                    }
                    else
                    {
                        // Collapsing column 0 and the gap column removes the split pane;
                        // DestroySplitImagePresenter then restores the original fit margin.
                        _UserControl.ImagePresenterSplitGrid.ColumnDefinitions[0].Width = (GridLength)gdc.ConvertFromString("0");
                        _UserControl.ImagePresenterSplitGrid.ColumnDefinitions[1].Width = (GridLength)gdc.ConvertFromString("0");
                        _UserControl.ImagePresenterSplitGrid.Children.Remove(_SplitPresenter);
                        DestroySplitImagePresenter();
                    }
                }
                else if (a.PropertyName == "CurrentEffectItem")
                {
                    // The info panel is enabled only while no effect item is selected, and its
                    // caption is hidden after any change of effect item.
                    if (InfoPanel != null)
                    {
                        InfoPanel.ShowCaption = false;
                        InfoPanel.IsEnabled = cm.CurrentEffectItem == null;
                    }
                    // Change HeadsUp to specific control depending on CuttentEffectItem
                    if (cm.CurrentEffectItem == null || cm.ImageModel.CurrentUserOperations[0] is ImageCorrection)
                    {
                        // The first current user operation chooses the heads-up control; no effect
                        // item or an ImageCorrection leaves no parameter UI, and other operation
                        // types leave it unchanged.
                        this.HeadsUp.ParameterUI = null;
                    }
                    else if (cm.ImageModel.CurrentUserOperations[0] is ImageCrop)
                    {
                        ClipEditorImgCropHeadsUp cui = new ClipEditorImgCropHeadsUp();
                        UIElement me = _imgPresenterView.UIElement;
                        ImagePresenter p = me as ImagePresenter;
                        // The crop frame is looked up in the presenter's overlays by the crop
                        // operation itself, so the heads-up edits the same frame shown on the
                        // image.
                        ImageCrop op = p.MyModel.CurrentUserOperations[0] as ImageCrop;
                        CropFrame cf = p.overlays[op] as CropFrame;
                        cui.SetImagePresenter(me, cf, op);
                        this.HeadsUp.ParameterUI = cui;
                    }
                    else if (cm.ImageModel.CurrentUserOperations[0] is ImageStraighten)
                    {
                        ClipEditorImgStraightenHeadsUp sui = new ClipEditorImgStraightenHeadsUp();
                        sui.SetImagePresenter(_imgPresenterView.UIElement as ImagePresenter);
                        this.HeadsUp.ParameterUI = sui;
                    }
                    else if (cm.ImageModel.CurrentUserOperations[0] is ImageRedEye)
                    {
                        ClipEditorImgReadEyeHeadsUp rdui = new ClipEditorImgReadEyeHeadsUp();
                        rdui.SetImagePresenter(_imgPresenterView.UIElement as ImagePresenter);
                        this.HeadsUp.ParameterUI = rdui;
                    }
                }
                else if (a.PropertyName == "FullScreen")
                {
                    // Only the switch to true opens a window; the switch back to false is made by
                    // OnFullScreenWindowClosed.
                    if (cm.FullScreen)
                        OpenFullScreenWindow();
                }
            }

            // Presenter-model events are handled separately, after any clip-model handling.
            if (sender is ImagePresenterModel)
            {
                if (a.PropertyName == "UserOperations" && _SplitPresenter != null)
                {
                    // Split window operations has to follow the changes in PanZoom operations
                    ImageOperations ops = ipm.UserOperations.CreateExtractedGeoProcessing();
                    // The split copy receives only the extracted subset of the main operations,
                    // rebuilt on each change, so it follows the geometry of the edited image.
                    _SplitPresenter.MyModel.UserOperations = ops;
                }
                else if(a.PropertyName == "UserImage")
                    _Navigator.SetNavigatorImage(ipm.UserImage);

                // Every presenter-model change rechecks the ease-in, because images and PnZ
                // initialization can arrive in any order.
                if (CanStartEaseIn())
                {
                    DoEaseIn();
                }
            }
        }

        /// <summary>
        /// Receives events from the main presenter and from any split presenter, so pointer data
        /// from either pane reaches the RGB panel and both overlays.
        /// </summary>
        void OnEmbeddedViewPropertyChanged(object sender, PropertyChangedEventArgs a)
        {
            ImagePresenter vc = sender as ImagePresenter;
            if (null == vc)
            { return; }
            if (a.PropertyName == "CurrentPixel")
            {
                _UserControl.RGBPanel.CurrentPixel = vc.CurrentPixel;
                if (_EnhanceOverlay != null)
                    _EnhanceOverlay.Pixel = vc.CurrentPixel;
                if(_SplitEnhanceOverlay != null)
                    _SplitEnhanceOverlay.Pixel = vc.CurrentPixel;
            }
            else if (a.PropertyName == "CurrentPosition")
            {
                _UserControl.RGBPanel.CurrentPosition = vc.CurrentPosition;
            }
        }

        // Override from MediaEditorSubEditorView
        override public FrameworkElement UIElement { get { return _UserControl; } }

        // Override from MediaEditorSubEditorView
        public override void CreateChildViews()
        {
            // Views are created for nested models other than effects collections, media libraries
            // and rich libraries; models for which no view is found are skipped.
            foreach (IModel me in Model.NestedModels)
            {
                if (!(me is IEffectsCollectionModel) &&
                    !(me is IMediaLibraryModel) &&
                    !(me is IRichLibraryModel))
                {
                    IView x = ModelViewManager.GetView(me, this.MvViewHint);
                    if (x != null)
                        this.AddNestedView(x);
                }
            }
        }

        // Override from IView
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);

            // The base player view is placed into the floating window host's "InlayGrid" content
            // presenter.
            _V_BaseCE = FindView("BasePlayer", true);

            ContentPresenter contp = _UserControl.FloatingWindowHost.Resources["InlayGrid"] as ContentPresenter;
            contp.Content = this._V_BaseCE.UIElement;

            // When that content presenter becomes visible, its player is refreshed.
            contp.IsVisibleChanged += new DependencyPropertyChangedEventHandler(previewPresenter_IsVisibleChanged);
            _Navigator = _UserControl.FloatingWindowHost.Resources["ZoomViewer"] as ImageNavigator;
            // The navigator shares the same PnZ object as the presenter model, so it reflects the
            // current pan and zoom; this needs the Model set beforehand.
            if (null != ipm && null != _Navigator)
            {
                _Navigator.PnZ = ipm.PnZ;
            }

            _imgPresenterView = FindView("ImagePresenterView", false);
            if (_imgPresenterView != null)
            {
                ImagePresenter vc = _imgPresenterView.UIElement as ImagePresenter;
                if (null != vc)
                {
                    // The main presenter goes in cell (2,2) of the split grid; the split copy
                    // later takes index 0 and index 1 is the gap.
                    Grid.SetColumn(vc, 2);
                    Grid.SetRow(vc, 2);
                    // With an ease-in start rectangle, the presenter starts hidden and the grid
                    // fully transparent, so DoEaseIn can fade them in.
                    vc.Visibility = _EaseInStartRect.IsEmpty ? Visibility.Visible : Visibility.Hidden;
                    _UserControl.ImagePresenterSplitGrid.Opacity = _EaseInStartRect.IsEmpty ? 1 : 0;
                    _UserControl.ImagePresenterSplitGrid.Children.Add(vc);
                    vc.PropertyChanged += OnEmbeddedViewPropertyChanged;
                }
            }

            if (this.Model is ClipEditorImgModel)
            {
                ClipEditorImgModel icm = this.Model as ClipEditorImgModel;
                if (icm.M_EffectLib != null)
                {
                    IView V = Braveren.AppFramework.WPF.ModelViewManager.GetView(icm.M_EffectLib, new Braveren.AppFramework.WPF.MvViewHint(
                        Braveren.AppFramework.WPF.MvExpertLevel.Default, "horizontal"));
                    if (V != null)
                    {
                        // The effect library view is shown with the "horizontal" hint, and item
                        // centering and drag-and-drop are turned off when it is a horizontal
                        // navigator.
                        if (V is IHorizontalNavigatorView)
                        {
                            (V as IHorizontalNavigatorView).IsCenteringSelectedItem = false;
                            (V as IHorizontalNavigatorView).SupportDragAndDrop = false;
                        }
                        _UserControl.ucEffectLib.Child = V.UIElement;
                    }
                }
                if (icm.M_CompactLibrary != null)
                {
                    // The compact library view shows header, list and detail parts, is placed in
                    // the "ucCompactLib" border resource and is initialized here with a fresh
                    // MVCInfo.
                    IView V = Braveren.AppFramework.WPF.ModelViewManager.GetView(icm.M_CompactLibrary, new Braveren.AppFramework.WPF.MvViewHint(
                        Braveren.AppFramework.WPF.MvExpertLevel.Default, "compact"));
                    (V as IRichLibraryView).VisibleParts = BrowserLayoutParts.Header | BrowserLayoutParts.ListView | BrowserLayoutParts.Detail;
                    FrameworkElement fe = V.UIElement as FrameworkElement;
                    Border border = _UserControl.Resources["ucCompactLib"] as Border;
                    border.Child = fe;
                    V.Initialize(new MVCInfo());
                }
            }
        }

        /// <summary>
        /// Refreshes the base player when its host becomes visible; hiding, or a missing view,
        /// model or player, does nothing.
        /// </summary>
        void previewPresenter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ContentPresenter cp = sender as ContentPresenter;
            if (cp != null && cp.IsVisible && _V_BaseCE != null && _V_BaseCE.Model != null)
            {
                BasePlayerModel bpm = _V_BaseCE.Model as BasePlayerModel;
                if (bpm != null && bpm.Player != null)
                {
                    bpm.Player.Refresh(true);
                }
            }
        }

        public override void Shutdown()
        {
            // Registers this view and its control with MemDebug under the media-editor type name,
            // to track whether they get collected.
            Braveren.AppFramework.MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubView_ImgEditor");
            if (_UserControl != null)
                Braveren.AppFramework.MemDebug.ShouldCollect(this._UserControl, typeof(MediaEditorModel).Name, "SubViewControl_ImgEditor");

            if (_EnhanceOverlay != null)
            {
                _EnhanceOverlay.Close();
                _EnhanceOverlay = null;
            }

            // The presenter's handler is removed before the view reference is dropped.
            if (_imgPresenterView != null)
            {
                ImagePresenter vc = _imgPresenterView.UIElement as ImagePresenter;
                if (null != vc)
                {
                    vc.PropertyChanged -= OnEmbeddedViewPropertyChanged;
                }
            }

            _imgPresenterView = null;
            if (_SplitPresenter != null)
                DestroySplitImagePresenter();

            // Hosted children, the navigator's PnZ and the compact library border are cleared so
            // the control no longer references them; _UserControl is nulled last, so UIElement
            // returns null after shutdown.
            _UserControl.ucEffectLib.Child = null;
            _UserControl.FloatingWindowHost.Shutdown();
            _UserControl.ImagePresenterSplitGrid.Children.Clear();
            _Navigator.PnZ = null;
            Border border = _UserControl.Resources["ucCompactLib"] as Border;
            border.Child = null;
            _UserControl = null;
            base.Shutdown();
        }

        protected override void InitSpecialChilds(FrameworkElement fe)
        {
            base.InitSpecialChilds(fe);
            if (InfoPanel != null)
                InfoPanel.ShowCaption = true;

        }

        // Override from MediaEditorSubEditorView
        public override void KeyActivity(object sender, KeyEventArgs e)
        {
            // Alt is read from SystemKey, because WPF reports Alt key events through SystemKey;
            // repeats are ignored so one press gives one toggle.
            if (this._imgPresenterView is ImagePresenterView)
            {
                if (e.IsRepeat == false)
                {
                    if (e.SystemKey == System.Windows.Input.Key.LeftAlt ||
                           e.SystemKey == System.Windows.Input.Key.RightAlt)
                    {
                        (this._imgPresenterView as ImagePresenterView).EnableOverlays(e.IsUp);
                        // EnableOverlays receives e.IsUp, so overlays are off while Alt is held
                        // and on again when it is released.
                        e.Handled = true;
                    }
                }
            }
        }


        /// <summary>
        /// Returns false for any arguments and changes no state.
        /// </summary>
        public bool InitEaseIn(int AnimationIndex, int Delay, bool bInitOnly, Rect? MediaRect)
        {
            return false;
        }

        /// <summary>
        /// Has a side effect: once OriginalImage and an initialized PnZ exist, it positions the
        /// ease-in image before reporting readiness.
        /// </summary>
        bool CanStartEaseIn()
        {
            if (!bEaseInStarted && !_EaseInStartRect.IsEmpty &&
                null != ipm && null != ipm.OriginalImage && null != ipm.PnZ && ipm.PnZ.IsInitialized)
            {
                InitEaseInImage();
            }
            // True only before the first start, with a start rectangle, a DisplayImage and an
            // initialized PnZ; OriginalImage is needed only for the positioning step above.
            return !bEaseInStarted && !_EaseInStartRect.IsEmpty &&
                null != ipm && null != ipm.DisplayImage && null != ipm.PnZ && ipm.PnZ.IsInitialized;
        }

        /// <summary>
        /// Places the ease-in image over the start rectangle using margins against the canvas size.
        /// </summary>
        void InitEaseInImage()
        {
            _UserControl.EaseInImage.Source = ipm.OriginalImage;
            // Example: a start point mapped to (20,10), a 200x150 rectangle and an 800x600 canvas
            // give the margin (20,10,580,440), since 800-200-20=580 and 600-150-10=440.
            Point p = _UserControl.PointFromScreen(new Point(_EaseInStartRect.Left, _EaseInStartRect.Top));
            _UserControl.EaseInImage.Margin = new Thickness(p.X, p.Y,
                ipm.PnZ.CanvasSize.Width - _EaseInStartRect.Width - p.X,
                ipm.PnZ.CanvasSize.Height - _EaseInStartRect.Height - p.Y);
        }

        void DoEaseIn()
        {
            bEaseInStarted = true;

            _EasinStory = new Storyboard();

            _UserControl.EaseInImage.Source = ipm.OriginalImage;
            // Names are registered on the control because the storyboard finds its targets by name
            // in the scope passed to Begin.
            _UserControl.RegisterName(_UserControl.EaseInImage.Name, _UserControl.EaseInImage);
            Point p = _UserControl.PointFromScreen(new Point(_EaseInStartRect.Left, _EaseInStartRect.Top));
            Thickness margin0 = new Thickness(p.X, p.Y,
                ipm.PnZ.CanvasSize.Width - _EaseInStartRect.Width - p.X,
                ipm.PnZ.CanvasSize.Height - _EaseInStartRect.Height - p.Y);
            // The end margin fits the image to the presenter's content rectangle; a rectangle at
            // (50,40) sized 700x520 on an 800x600 canvas ends at (50,40,50,40).
            Rect rt = ipm.PnZ.ContentRect;
            Thickness margin1 = new Thickness(rt.Left, rt.Top,
                ipm.PnZ.CanvasSize.Width - rt.Width - rt.Left,
                ipm.PnZ.CanvasSize.Height - rt.Height - rt.Top);
            ThicknessAnimation da = new ThicknessAnimation(margin0, margin1,
                        new Duration(TimeSpan.FromMilliseconds(1200)));
            Storyboard.SetTargetName(da, _UserControl.EaseInImage.Name);
            Storyboard.SetTargetProperty(da, new PropertyPath(FrameworkElement.MarginProperty));
            _EasinStory.Children.Add(da);

            _UserControl.RegisterName(_UserControl.ImagePresenterSplitGrid.Name, _UserControl.ImagePresenterSplitGrid);
            // At the same time the presenter grid fades from 0 to 1 over the same 1200 ms, so the
            // real presenter appears as the moving image reaches its place.
            DoubleAnimation da1 = new DoubleAnimation(0.0, 1.0, new Duration(TimeSpan.FromMilliseconds(1200)));
            Storyboard.SetTargetName(da1, _UserControl.ImagePresenterSplitGrid.Name);
            Storyboard.SetTargetProperty(da1, new PropertyPath(System.Windows.UIElement.OpacityProperty));
            _EasinStory.Children.Add(da1);

            _EasinStory.Completed += OnEaseInCompleted;
            _EasinStory.Begin(_UserControl);
        }

        void OnEaseInCompleted(object sender, EventArgs e) {

            if (_imgPresenterView != null && _imgPresenterView.UIElement != null)
            { _imgPresenterView.UIElement.Visibility = Visibility.Visible; }
            if (_UserControl != null && _UserControl.EaseInImage != null)
            {
                _UserControl.EaseInImage.Visibility = Visibility.Collapsed;
                _UserControl.EaseInImage.Source = null;
                _UserControl.EaseInImage.InvalidateVisual();
            }
        }

        void CreateSplitImagePresenter()
        {
            // Without a presenter model no split presenter is made, and callers test
            // _SplitPresenter for null.
            if (null == ipm)
                return;
            ImagePresenterModel pm = new ImagePresenterModel();
            // Both models share one PnZ object, so panning or zooming either pane moves both.
            pm.PnZ = ipm.PnZ;
            pm.OriginalImage = ipm.OriginalImage;
            ImageOperations ops = ipm.UserOperations.CreateExtractedGeoProcessing();
            pm.AddOperatorToUserOperations(ops);

            _SplitPresenter = new ImagePresenter();
            _SplitPresenter.MyModel = pm;
            // The copy is display-only: commands are off, but its pointer events still feed the
            // RGB panel and overlays.
            _SplitPresenter.CanCommands = false;
            _SplitPresenter.PropertyChanged += OnEmbeddedViewPropertyChanged;

            // PnZ changes reposition the before/after labels while the split exists;
            // DestroySplitImagePresenter removes this handler.
            ipm.PnZ.PropertyChanged += SplitPnZChanged;
            ClipEditorImgModel icm = Model as ClipEditorImgModel;
            if (icm != null)
            {
                // If enhancing is already on when the split opens, the split pane gets its overlay
                // now, since the Enhancing handler only runs on a change.
                if(icm.Enhancing)
                {
                    _SplitEnhanceOverlay = new EnhanceOverlay();
                    _SplitEnhanceOverlay.Init(_SplitPresenter.TheCanvas,
                       icm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator,
                         icm.EffectEditor);
                }
            }
        }

        /// <summary>
        /// Expects ipm and _SplitPresenter to be set; it restores the fit margin saved in the Model
        /// setter and removes both handlers. Removing the control from the grid is left to the
        /// caller.
        /// </summary>
        void DestroySplitImagePresenter()
        {
            if (_SplitEnhanceOverlay != null)
            {
                _SplitEnhanceOverlay.Close();
                _SplitEnhanceOverlay = null;
            }

            if (null != ipm.PnZ)
            {
                ipm.PnZ.FitMargin = _orgPnZMargin;
                ipm.PnZ.PropertyChanged -= SplitPnZChanged;
            }
            _SplitPresenter.PropertyChanged -= OnEmbeddedViewPropertyChanged;
            _SplitPresenter = null;
        }

        /// <summary>
        /// Positions BeforeLabel and AfterLabel from the pan/zoom calculator's content rectangle
        /// and canvas size, one label per pane, each kept within its pane.
        /// </summary>
        void SplitPnZChanged(object sender, PropertyChangedEventArgs e)
        {
            ClipEditorImgModel cm = Model as ClipEditorImgModel;
            ImagePresenter vc = _imgPresenterView.UIElement as ImagePresenter;
            if (null == cm || null == _SplitPresenter || null == vc)
                return;

            if (cm.SplitHorizontal2WindowsActive)
            {
                // Horizontal: the before label sits above the content, at ContentRect.Top minus
                // BeforeGrid.Height, and never at a negative position.
                double yt = (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).ContentRect.Top - _UserControl.BeforeGrid.Height;
                Canvas.SetTop(_UserControl.BeforeLabel, Math.Max(0, yt));
                double x1 = (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).ContentRect.Left;
                Canvas.SetLeft(_UserControl.BeforeLabel, Math.Max(0, x1));

                // The after label is shifted by the canvas width plus the 5-unit gap into the
                // second pane. Example: width 400, content right 380 and BeforeGrid width 60 give
                // 400+5+380-60=725, under the cap 2*400+5-60=745.
                x1 = (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).CanvasSize.Width + 5 +
                    (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).ContentRect.Right - _UserControl.BeforeGrid.Width;
                Canvas.SetLeft(_UserControl.AfterLabel, Math.Min(2 * (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).CanvasSize.Width + 5 -
                    _UserControl.BeforeGrid.Width, x1));
                Canvas.SetTop(_UserControl.AfterLabel, Math.Max(0, yt));
            }
            else if (cm.SplitVertical2WindowsActive)
            {
                // Vertical: both labels align to the content's right edge, capped at the canvas
                // width minus BeforeGrid width, so they stay within the pane.
                double yt = (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).ContentRect.Top;
                Canvas.SetTop(_UserControl.BeforeLabel, Math.Max(0, yt));

                double xt1 = (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).ContentRect.Right;
                Canvas.SetLeft(_UserControl.BeforeLabel, Math.Min((cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).CanvasSize.Width - _UserControl.BeforeGrid.Width, xt1));

                Canvas.SetLeft(_UserControl.AfterLabel, Math.Min((cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).CanvasSize.Width - _UserControl.BeforeGrid.Width, xt1));

                // The after label moves down by the canvas height plus the gap. Example: height
                // 300 and content top 20 give 325, and never less than 305.
                double yt2 = (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).CanvasSize.Height + 5 +
                    (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).ContentRect.Top;
                Canvas.SetTop(_UserControl.AfterLabel, Math.Max(5 + (cm.M_PanZoomModel.PnZCal as Braveren.RenroTia.EditorComponents.Util.PanAndZoomCalculator).CanvasSize.Height, yt2));
            }
        }

        // Fullscreen

        void OpenFullScreenWindow()
        {
            // Needs a ClipEditorImgModel with an image model; otherwise no window opens and
            // FullScreen stays true.
            ClipEditorImgModel icm = Model as ClipEditorImgModel;
            if (null == icm || null == icm.ImageModel)
                return;

            ifsw = new ImageFullScreenWindow();
            ifsw.Closed += OnFullScreenWindowClosed;
            // The window shows the current display image as it is when opened; later edits do not
            // update it.
            ifsw.Preview.Source = icm.ImageModel.DisplayImage;
            ifsw.Show();
        }

        /// <summary>
        /// Resets FullScreen on the model so the next switch to true opens a new window, then drops
        /// the window reference.
        /// </summary>
        void OnFullScreenWindowClosed(object sender, EventArgs e)
        {
            if (Model is ClipEditorImgModel)
                (Model as ClipEditorImgModel).FullScreen = false;
            ifsw.Closed -= OnFullScreenWindowClosed;
            ifsw = null;
        }

    }
}
