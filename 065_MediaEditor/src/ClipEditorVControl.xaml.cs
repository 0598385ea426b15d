/*
 * Ranks and creates the video clip editor view for a model, and backs the WPF control that hosts
 * that editor. The control plays an opening ease-in animation on a navigation border in the root
 * view and on its own content. If the inlay grid has no height yet, the animation waits for the
 * next arrange pass. On load it passes list resources to the view's model and subscribes to model
 * changes and canvas events. Picture-in-picture changes on the model switch the pan-and-zoom
 * item's edit mode, fit the pip canvas to the content and rebuild the pip item from the playback
 * position. The control also lends a content holder to an inspector dialog and lets a grip drag
 * change how many rows the effect library shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Media;

using MediaEditor;

using Braveren;

namespace MediaEditor
{
    public class ClipEditorVViewFactory : IViewFactory
    {
        #region IViewFactory Members
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ClipEditorVView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Any model not assignable to ClipEditorAVModel gets CantDo; a null model throws on
            // GetType.
            if (!typeof(ClipEditorAVModel).IsAssignableFrom(model.GetType())) return MvRanking.CantDo;

            // With && binding tighter than ||, a model not in video mode, or a hint whose config
            // is a non-empty string, gets CanDo. Only a video-mode model with no string config, or
            // with an empty one, gets Better.
            if ((!(model as ClipEditorAVModel).bVideoMode || hint.config is string && !(hint.config as string == "")))
                return MvRanking.CanDo;
                
            return MvRanking.Better;
        }
        #endregion
    }

    public partial class ClipEditorVControl : ClipEditorVControlBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Screen rectangle the content starts from during the ease-in; when null, the scale and
        /// translate setup is skipped.
        /// </summary>
        private System.Windows.Rect? _MediaRect;
        /// <summary>
        /// When true, each storyboard is begun, paused and sought back to time zero, so only its
        /// starting frame is applied.
        /// </summary>
        private bool _bInitOnly = false;
        /// <summary>
        /// Set by EaseIn while InlayGrid has no height; ArrangeOverride uses it once and clears it.
        /// </summary>
        private bool _bEaseInFromArrange = false;
        /// <summary>
        /// Distance in device-independent pixels the pointer must move above or below the grip
        /// before a move changes the library's row count.
        /// </summary>
        private int drag_pixelsstep = 50;
        private string _InspectorDialogCaption;
        private Point drag_startpos;
        private int drag_startrows;
        /// <summary>
        /// True only while the grip holds mouse capture; cleared on button up or when capture is
        /// lost.
        /// </summary>
        private bool drag_isdragging = false;
        /// <summary>
        /// Set by a left press on the media canvas, so a button-up ends pip editing only when the
        /// press also started there.
        /// </summary>
        private bool _isMouseDown = false;
        public ClipEditorVControl()
        {
            InitializeComponent();
            // Clearing the drag flag on lost capture stops row changes even when no button-up
            // arrives.
            LostMouseCapture += ClipEditorVControl_LostMouseCapture;
        }
        /// <summary>
        /// Calculate the global screen relative to an element.
        /// </summary>
        /// <param name="element">An element where the rectangle is based.</param>
        /// <returns>The rectangle in screen coordinates which matches the element's size and position inside its parent.</returns>
        private System.Windows.Rect GetScreenRect(System.Windows.FrameworkElement element)
        {
            // PointToScreen requires the element to be connected to a presentation source and
            // throws otherwise.
            Point pos =  element.PointToScreen(new Point(0,0));
            return new Rect(pos.X, pos.Y , element.ActualWidth, element.ActualHeight);
        }
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            System.Windows.Size size = base.ArrangeOverride(finalSize);
            // The flag is cleared before StartEaseIn, so a deferred ease-in starts once and not on
            // every later arrange pass.
            if (_bEaseInFromArrange)
            {
                _bEaseInFromArrange = false;
                StartEaseIn();
            }
            return size;
        }
        private void StartEaseIn()
        {
            // Without a view nothing animates; a missing OpeningStoryBoard resource or InlayGrid
            // also ends the method early.
            if (_View != null)
            {
                System.Windows.Controls.Border contextNavigationView = null;

                Storyboard _Storyboard = this.FindResource("OpeningStoryBoard") as Storyboard;
                if (_Storyboard == null)
                    return;
                FrameworkElement inner = InlayGrid;
                if (inner == null)
                    return;
                TransformGroup group;
                IView root = _View.FindRootView();
                if (root != null )
                {
                    // root animation
                    contextNavigationView = root.FindElementByName("ContextNavigationView", true) as Border;
                    if (contextNavigationView != null)
                    {
                        // A fresh TranslateTransform replaces the border's RenderTransform, so the
                        // animation's property path resolves against it.
                        TranslateTransform contextNavigationTransform = new TranslateTransform();
                        contextNavigationView.RenderTransform = contextNavigationTransform;

                        // Y holds at 180 from 0 to 700 ms, then moves linearly to 0 at 1500 ms, so
                        // the panel slides up into place over the last 800 ms.
                        DoubleAnimationUsingKeyFrames doubleAnimation = new DoubleAnimationUsingKeyFrames();
                        // Move it down immediately, wait, then move it up
                        Double y = 180;
                        DoubleKeyFrameCollection keyframes = new DoubleKeyFrameCollection();
                        keyframes.Add(new DiscreteDoubleKeyFrame(y, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
                        keyframes.Add(new DiscreteDoubleKeyFrame(y, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(700))));
                        keyframes.Add(new LinearDoubleKeyFrame(0.0, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(1500))));
                        doubleAnimation.KeyFrames = keyframes;

                        Storyboard.SetTargetName(doubleAnimation, contextNavigationView.Name);
                        // How ironic, uses the Avalon Kludge syntax to get a value...
                        Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
                        Storyboard sb = new Storyboard();
                        sb.Children.Add(doubleAnimation);
                        // Passing true makes the storyboard controllable, which the Pause and Seek
                        // calls that follow need.
                        sb.Begin(root.UIElement, true); 
                        if (_bInitOnly)
                        {
                            sb.Pause(root.UIElement);
                            sb.Seek(root.UIElement, new TimeSpan(0), TimeSeekOrigin.BeginTime);
                        }
                    }
                }
                // transform our contents
                group = inner.RenderTransform as TransformGroup;
                if (group != null)
                {
                    // Expects a TransformGroup with a ScaleTransform first and a
                    // TranslateTransform second; any other shape leaves the starting geometry
                    // untouched.
                    ScaleTransform scale = group.Children[0] as ScaleTransform;
                    TranslateTransform translate = group.Children[1] as TranslateTransform;
                    if (scale != null && translate != null)
                    {
                        if (_MediaRect.HasValue)
                        {
                            Rect _MediaRct = _MediaRect.Value;
                            Rect Surface = GetScreenRect(inner);
                            // Example: media rect (100,50,320,180) and surface at (20,10) sized
                            // 1280x720 give translate (80,40) and scale 0.25 on both axes. The
                            // content then starts drawn over the media rectangle.
                            translate.X = _MediaRct.X - Surface.X;
                            translate.Y = _MediaRct.Y - Surface.Y;
                            scale.ScaleX = _MediaRct.Width / Surface.Width ;
                            scale.ScaleY = _MediaRct.Height / Surface.Height;
                        }
                    }
                }
                // The control's own storyboard begins on this control and follows the same
                // pause-and-seek rule when only the starting frame is wanted.
                _Storyboard.Begin(this, true);
                if (_bInitOnly)
                {
                    _Storyboard.Pause(this);
                    _Storyboard.Seek(this, new TimeSpan(0), TimeSeekOrigin.BeginTime);
                }
            }
        }



        public void EaseIn(Rect? MediaRect,bool bInitOnly, int Delay)
        {
            _MediaRect = MediaRect;
            _bInitOnly = bInitOnly;
            // A zero height means layout has not run yet; the surface size would then divide the
            // scale by zero, so the ease-in is deferred to ArrangeOverride.
            if (InlayGrid.ActualHeight == 0)
            {
                _bEaseInFromArrange = true;
                return;
            }
            StartEaseIn(); // only necessary if we have our own storyboard as well as the root one
        }
       
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            // send resources to model;
            if (_View != null )
            {
                if ((_View._FCModel != null))
                {
                    // Keyframe colours come from this control's own dictionary; the effect and
                    // transition lists come from the second merged dictionary. Indexing it throws
                    // when fewer than two exist, and a missing key yields null through as.
                    // RebuildFxCategories runs only after every list is set.
                    _View._FCModel.KeyframeColorsPool = Resources["KeyframedParametersColorsPool"] as ArrayList;
                    _View._FCModel.FxCategoriesList = Resources.MergedDictionaries[1]["MediaEditor_Video_FxCategoriesList"] as ArrayList;
                    _View._FCModel.FxCategoriesAddon = Resources.MergedDictionaries[1]["MediaEditor_FxCategories_Addon"] as ArrayList;
                    _View._FCModel.FxCategoriesMyEffectCompositions = Resources.MergedDictionaries[1]["MediaEditor_FxCategories_MyEffectComposition"] as ArrayList;
                    _View._FCModel.FxTransitionsList = Resources.MergedDictionaries[1]["MediaEditor_Video_FxTransitionsList"] as ArrayList;
                    _View._FCModel.FxTransitionsAddon = Resources.MergedDictionaries[1]["MediaEditor_FxTransitions_Addon"] as ArrayList;
                    _View._FCModel.RebuildFxCategories();
                }
            }
            // Only the DataContext present at load time is subscribed.
            if ((this.DataContext is ClipEditorAVModel))
                (this.DataContext as ClipEditorAVModel).PropertyChanged += OnModelPropertyChanged;

            editorCanvasPanAndZoomItem.LeftButtonDoubleClick += new EditorCanvasPanAndZoomItem.DoubleClickEventHandler(editorCanvasPanAndZoomItem_MouseDoubleClick);
            editorCanvasPanAndZoomItem.RectContentChanged += OnContentRectChanged;
        }

        private void OnContentRectChanged()
        {
            // Content rectangle changes matter only while the pan-and-zoom item is in pip mode.
            if (editorCanvasPanAndZoomItem.CurEditMode == EditorCanvasPanAndZoomItem.EditMode.EditMode_Pip)
                ResizePipcanvas();
        }

        private void ResizePipcanvas()
        {
            // FitContent returns the content's top-left; UpdateLayout forces layout so InlayGrid's
            // actual size is current before it is copied to canvasGrid.
            Point position = editorCanvasPanAndZoomItem.FitContent();
            InlayGrid.UpdateLayout();
            canvasGrid.Width = InlayGrid.ActualWidth;
            canvasGrid.Height = InlayGrid.ActualHeight;
            Canvas.SetLeft(canvasGrid, position.X);
            Canvas.SetTop(canvasGrid, position.Y);

            ClipEditorAVModel model = this.DataContext as ClipEditorAVModel;
            if (model != null)
            {
                // SD formats use a 640x480 frame, others 16:9. Example: a non-SD canvasGrid of
                // 800x600 gives ratios 50 and 66.7; the minimum, 50, yields an 800x450 pip canvas.
                bool isSDformat = VideoFormatPresets.IsStandard(model.VideoFormat);
                double pipItemWidth = isSDformat ? 640 : 16;
                double pipItemHeight = isSDformat ? 480 : 9;
                double ratioWidth = canvasGrid.Width / pipItemWidth;
                double ratioHeight = canvasGrid.Height / pipItemHeight;
                double ratio = Math.Min(ratioWidth, ratioHeight);
                pipCanvas.Width = pipItemWidth * ratio;
                pipCanvas.Height = pipItemHeight * ratio;
                ResetPipItem();
            }
        }
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property or position changes rebuild the pip item, and pip mode changes switch the
            // pan-and-zoom edit mode.
            if (e.PropertyName == "Property" || e.PropertyName == "Position")
            {
                ResetPipItem();
            }
            else if(e.PropertyName =="CurPipEditMode")
            {
                ClipEditorAVModel model = this.DataContext as ClipEditorAVModel;
                if (model != null)
                {
                    if (model.CurPipEditMode == PipEditMode.None)
                    {
                        editorCanvasPanAndZoomItem.CurEditMode = EditorCanvasPanAndZoomItem.EditMode.EditMode_None;
                    }
                    else
                    {
                        editorCanvasPanAndZoomItem.CurEditMode = EditorCanvasPanAndZoomItem.EditMode.EditMode_Pip;
                        editorCanvasPanAndZoomItem.FitContent();
                        ResizePipcanvas();
                        ResetPipItem();
                    }
                }
            }
        }
        private void ResetPipItem()
        {
            ClipEditorAVModel model = this.DataContext as ClipEditorAVModel;
            // Both a parent sequence and a parent track are needed to place the pip item.
            if (model != null && model.GetParentSequence()!=null && model.GetParentTrack() != null)
            {
                List<PipInfo> pipLst = new List<PipInfo>();
                ITrack track = model.GetParentTrack();
                // Converts the sequence position into the clip's source time by subtracting the
                // clip's start from GetClipTime and adding its mark-in. Example: position 12 s,
                // clip start 10 s, mark-in 3 s gives 5 s.
                MTime pipPlayPointAtLastClip = model.Position - track.GetClipTime(model.GetCurrentClipIndex(), 0) + track.GetMarkIn(model.GetCurrentClipIndex());
                // One PipInfo for the current track and clip, carrying the current pip edit mode.
                pipLst.Add(new PipInfo(model.GetCurrentTrackIndex(), model.GetCurrentClipIndex(), (double)pipPlayPointAtLastClip, model.CurPipEditMode));
                pipCanvas.ResetPipItem(pipLst, model.GetParentSequence());
            }
        }

        /// <summary>
        /// Returns the edit mode the pan-and-zoom item should take. With a parent sequence it
        /// enters pip scale mode; otherwise pip mode on the model is cleared and None is returned.
        /// </summary>
        private EditorCanvasPanAndZoomItem.EditMode editorCanvasPanAndZoomItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ClipEditorAVModel model = this.DataContext as ClipEditorAVModel;
            if (model != null && model.GetParentSequence() != null)
            {
                model.CurPipEditMode = PipEditMode.Scale;
                return EditorCanvasPanAndZoomItem.EditMode.EditMode_Pip;
            }
            else if (model != null)
                model.CurPipEditMode = PipEditMode.None;
            return EditorCanvasPanAndZoomItem.EditMode.EditMode_None;
        }

        private void MainCanvasLoaded(object sender, RoutedEventArgs args)
        {
            HeadsUp.InitPosition(10);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        public ClipEditorVView TAU_View
        {
            get
            {
                return _View;
            }
        }

        public Grid InlayGrid
        {
            get
            {
                // Looked up in the control's resources on every access; null if the key is missing
                // or the resource is not a Grid.
                return Resources["InlayGrid"] as Grid;
            }
        }

        public Border EnhancePicons
        {
            get
            {
                return MainCanvas.Resources["EnhancePicons"] as Border;
            }
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String PropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }
        #endregion
        
        private void clipEditorVControl_KeyDown(object sender, KeyEventArgs e)
        {
            // Give first chance to our nested control and obey its request...
            if (e.Key == Key.Escape && this.MainCanvas.CloseTopNestedItem())
                e.Handled = true;
        }

        private void preview_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Double-click toggles auto/manual display of video...
            if (e.ClickCount > 1 && _View != null && _View._FCModel != null)
                _View._FCModel.bVideoMode = !_View._FCModel.bVideoMode;
        }

        /// <summary>
        /// GetParentControl lends the SettingsExternalUIHolder resource, shows it and takes the
        /// caption. FreeParentControl empties and collapses it. Other actions are left unhandled,
        /// as is every query when the resource is missing.
        /// </summary>
        private void OnInspectorDialogQuery(object sender, ParentControlQueryArgs e)
        {
            ContentControl ExternalUIHolder = Resources["SettingsExternalUIHolder"] as ContentControl;
            if (ExternalUIHolder == null)
                return;
            switch (e.Action)
            {
                case ParentControlQueryAction.GetParentControl:
                    {
                        e.Host = ExternalUIHolder;
                        ExternalUIHolder.Visibility = Visibility.Visible;
                        InspectorDialogCaption = e.Caption;
                        e.Handled = true;
                        break;
                    }
                case ParentControlQueryAction.FreeParentControl:
                    {
                        ExternalUIHolder.Content = null;
                        ExternalUIHolder.Visibility = Visibility.Collapsed;
                        InspectorDialogCaption = "";
                        e.Handled = true;
                        break;
                    }
            }
        }
        public string InspectorDialogCaption
        {
            get { return _InspectorDialogCaption; }
            // Notification is raised on every set, even when the value is unchanged.
            set
            {
                _InspectorDialogCaption = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("InspectorDialogCaption"));
            }
        }
        private void OnUIHolderIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Once the holder is no longer visible, its content is dropped, whether or not a
            // FreeParentControl query arrives.
            if ((sender is UIElement) && ((sender as UIElement).Visibility != Visibility.Visible))
            {
                ContentControl ExternalUIHolder = Resources["SettingsExternalUIHolder"] as ContentControl;
                if (ExternalUIHolder != null)
                    ExternalUIHolder.Content = null;
            }
        }

        private void EffectLib_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_View != null && _View._FCModel != null)
                _View._FCModel.OnEffectLibMouseLeave();
        }

        private void EffectLibGrip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_View != null && _View.V_LowerLibrary != null)
            {
                // Records the row count and start position when the grip is pressed; the drag runs
                // only if capture succeeds.
                drag_startrows = _View.V_LowerLibrary.VisibleRows;
                drag_startpos = e.GetPosition(ucEffectLib);
                drag_isdragging = (sender as UIElement).CaptureMouse();
            }
        }
        void ClipEditorVControl_LostMouseCapture(object sender, MouseEventArgs e)
        {
            drag_isdragging = false;
        }

        private void EffectLibGrip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            (sender as UIElement).ReleaseMouseCapture();
            drag_isdragging = false;
        }
        private void EffectLibGrip_MouseMove(object sender, MouseEventArgs e)
        {
            if (drag_isdragging)
            {
                // Y is measured from the grip's top edge. While captured, every move event more
                // than 50 px below adds a row, and every one more than 50 px above removes one,
                // never going below one row.
                Point newpos = e.GetPosition(sender as UIElement);
                if (newpos.Y > drag_pixelsstep)
                {
                    if (_View != null && _View.V_LowerLibrary != null)
                        _View.V_LowerLibrary.VisibleRows += 1;
                }
                else if (newpos.Y < -drag_pixelsstep)
                {
                    if (_View != null && _View.V_LowerLibrary != null && _View.V_LowerLibrary.VisibleRows > 1)
                        _View.V_LowerLibrary.VisibleRows -= 1;
                }
            }
        }

        private void MediaCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A button-up in pip mode, after a press on the canvas, leaves pip editing on both the
            // model and the pan-and-zoom item.
            if ( _isMouseDown && editorCanvasPanAndZoomItem.CurEditMode == EditorCanvasPanAndZoomItem.EditMode.EditMode_Pip)
            {
                ClipEditorAVModel model = this.DataContext as ClipEditorAVModel;
                if (model != null)
                {
                    model.CurPipEditMode = PipEditMode.None;
                    editorCanvasPanAndZoomItem.CurEditMode = EditorCanvasPanAndZoomItem.EditMode.EditMode_None;
                }
            }
            _isMouseDown = false;
            return;
        }

        private void MediaCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
        }
    }
}
