// System includes
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Controls;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows.Shapes;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Linq.Expressions;
using MontageTemplateEditor;

namespace MontageTemplateEditor
{
    ///<summary>
    /// Interaction logic for MontageTemplateEditorControl.xaml
    /// A container for edit types of split display, which means 1 primary inlay, which might be embeded with sub-inlays
    /// by spatial effect, composite effect. The ultimate result is a single video track supplies an inlay. 
    /// The UI tries to provide a WYSIWYG editing experience while the inlay is editing.
    /// Wide variety of editing commands/ tool set are provided. 
    /// And key foremost responsibilities of this class is to coordinate between those tools/commands which
    /// are implemented via exteral classes and itself.
    /// This class is a central hub which allows message passing between 
    /// 1) its own members, 
    /// 2) its member's member and 
    /// </summary>
    public partial class MontageTemplateEditorControl : UserControl, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// Registers the View dependency property with a null default and no change callback, so
        /// assigning it only stores the value for bindings and for the wrapper below.
        /// </summary>
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(IView), typeof(MontageTemplateEditorControl),
                    new FrameworkPropertyMetadata(null));

        /// <summary>
        /// CLR wrapper over ViewProperty; it goes through GetValue and SetValue so that bindings
        /// and styles that target the dependency property stay in step with code that uses this
        /// property.
        /// </summary>
        public Braveren.AppFramework.WPF.IView View
        {
            get { return (Braveren.AppFramework.WPF.IView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Interval of the zoom display timer in seconds; the constructor turns it into a TimeSpan,
        /// so the zoom factor stays on screen 2.5 seconds after the last pan or zoom change.
        /// </summary>
        private const double _PnZRemoverTimerInterval = 2.5; // in seconds
        /// <summary>
        /// One-shot timer that hides ZoomFactorDisplay: the PanZoomModelChange case restarts it,
        /// and OnPnZRemoverTimerTick stops it and removes the display.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _PnZRemoverTimer;

        /// <summary>
        /// Backing field for InspectorDialogCaption; OnInspectorDialogQuery writes the caption of
        /// the hosted dialog into it on Add and empties it on Remove.
        /// </summary>
        private string _InspectorDialogCaption;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so bound captions always refresh.
        /// </summary>
        public string InspectorDialogCaption
        {
            get { return _InspectorDialogCaption; }
            set
            {
                _InspectorDialogCaption = value;
                OnPropertyChanged("InspectorDialogCaption");
            }
        }
        /// <summary>
        /// The preview grid is defined as a resource rather than as a named child, so it is looked
        /// up in Resources on every access; the result is null if the key is missing or the
        /// resource is not a Grid, and each InlayPart lookup depends on it.
        /// </summary>
        public Grid InlayGrid
        {
            get
            {
                return (Resources["InlayGrid"] as Grid);
            }
        }

        // The preview's drawing parts are named inside the InlayGrid resource, so the XAML gives
        // them no fields: they are found by name in that grid.
        private Grid canvasRect { get { return InlayPart<Grid>("canvasRect"); } }

        private SoftScrollViewer scrollViewer { get { return InlayPart<SoftScrollViewer>("scrollViewer"); } }

        private GridCanvas gridCanvas { get { return InlayPart<GridCanvas>("gridCanvas"); } }

        private Grid motionCanvasGrid { get { return InlayPart<Grid>("motionCanvasGrid"); } }

        /// <summary>
        /// Internal so that other classes in the assembly can reach the drawing canvas; like the
        /// other parts it is searched for again on each access, and the constructor and most
        /// handlers here assume the search succeeds.
        /// </summary>
        internal MontageTemplateDrawingCanvas motionCanvas { get { return InlayPart<MontageTemplateDrawingCanvas>("motionCanvas"); } }

        /// <summary>
        /// Finds a descendant of InlayGrid by its Name through the logical tree; the as-cast gives
        /// null when nothing matches or the element is of another type.
        /// </summary>
        private T InlayPart<T>(string name) where T : class
        {
            return LogicalTreeHelper.FindLogicalNode(InlayGrid, name) as T;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent must run first, because it loads the Resources that hold InlayGrid,
        /// and the motionCanvas lookups further down in this constructor need that grid.
        /// </summary>
        public MontageTemplateEditorControl()
        {
            InitializeComponent();
            InitCommands();

            // the timer is for removing zoom factor display.
            _PnZRemoverTimer = new System.Windows.Threading.DispatcherTimer();
            // The timer is created disabled and only starts when a pan or zoom change shows the
            // zoom factor.
            _PnZRemoverTimer.IsEnabled = false;
            _PnZRemoverTimer.Interval = TimeSpan.FromSeconds(_PnZRemoverTimerInterval);
            _PnZRemoverTimer.Tick += new System.EventHandler(OnPnZRemoverTimerTick);

            // The inner clip edit canvas reports clip edits, motion track path edits and requests
            // to switch off the motion track tool; each handler passes the request on to the model
            // in DataContext.
            this.motionCanvas.m_montageTemplateClipEditCanvas.ClipPropertyChanged += OnClipPropertyChanged;
            this.motionCanvas.m_montageTemplateClipEditCanvas.MotionTrackPatchChanged += OnMotionTrackPathChanged;
            this.motionCanvas.m_montageTemplateClipEditCanvas.ResetMotionTrackToolEnable += OnResetMotionTrackToolEnable;
            // Per-frame callback that picks the pan cursor; _this_Loaded subscribes again with -=
            // before +=, so this handler is attached only once.
            CompositionTarget.Rendering += new EventHandler(this.CompositionTarget_Rendering);

        }
        #endregion

        #region Init Methods
        /// <summary>
        /// Loads the command dictionary from the assembly's pack URI, attaches this control's
        /// pointer command to the entry named in it, and registers the list for this control with
        /// CommandRegistry.
        /// </summary>
        private void InitCommands()
        {
            ResourceDictionary resDictionary = new ResourceDictionary();
            resDictionary.Source = new System.Uri("pack://application:,,,/X_MontageTemplateEditor;component/MontageTemplateEditorCommands.xaml");
            ViewCommandList ShapeEditorViewCommands = resDictionary["MontageTemplateEditorStaticCommands"] as ViewCommandList;

            // The command is created before the null check, so SetShapeToolToPointerCommand is
            // never null, even when the dictionary has no command list and nothing is registered.
            this.SetShapeToolToPointerCommand = new ModelCommand(this.SetShapeToolToPointerCommandExec, null);
            if (ShapeEditorViewCommands != null)
            {
                ShapeEditorViewCommands.SetModelCommand("MontageTemplateEditor.SetShapeToolToPointer", this.SetShapeToolToPointerCommand);
                CommandRegistry.SetViewCommands(this, ShapeEditorViewCommands);
            }
        }
        #endregion Init Methods

        #region Non-Model Standard Commands
        /// <summary>
        /// Gets the Set Shapetool To Pointer command
        /// </summary>
        public ModelCommand SetShapeToolToPointerCommand { get; private set; }

        /// <summary>
        /// Returns every tool to the pointer: the model's selector, the canvas tool and the shape
        /// button flag. DataContext must be a MontageTemplateEditorModel, because the cast result
        /// is used without a null check.
        /// </summary>
        private void SetShapeToolToPointerCommandExec(object param)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            model.ToolSelector = ShapeToolType.Pointer;
            this.motionCanvas.Tool = ShapeToolType.Pointer;
            // Clears the flag that Item_Click sets for drawing tools, so the canvas stops creating
            // new shapes.
            this.motionCanvas.ShapeButtonEnable = false;
        }
        #endregion Non-Model Standard Commands

        #region Attached Events
        /// <summary>
        /// Handler for 'Remove zoom factor on screen' timer tick.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnPnZRemoverTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped first so that it fires only once for each restart done in
            // OnModelPropertyChanged.
            _PnZRemoverTimer.Stop();

            // The display may already be out of the grid, so it is removed only when it is
            // present.
            if (WorkGrid.Children.Contains(ZoomFactorDisplay))
            {
                WorkGrid.Children.Remove(ZoomFactorDisplay);
            }
        }

        /// <summary>
        /// Raised by OnPropertyChanged for control-level bindable properties such as
        /// InspectorDialogCaption.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies nothing and checks for no subscribers, so the event is raised only when at least
        /// one handler is attached.
        /// </summary>
        private void OnPropertyChanged(string PropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }

        /// <summary>
        /// Answers a child's request for a host for its settings UI. Add hands out the
        /// SettingsExternalUIHolder resource as the host, shows it and sets the caption. Remove
        /// clears its content, collapses it and empties the caption. Any other action, or a missing
        /// resource, leaves the query unhandled.
        /// </summary>
        private void OnInspectorDialogQuery(object sender, ParentControlQueryArgs e)
        {
            ContentControl UIHolder = Resources["SettingsExternalUIHolder"] as ContentControl;
            if (UIHolder == null)
            {
                return;
            }
            switch (e.Action)
            {
                case ParentControlQueryAction.Add:
                    e.Host = UIHolder;
                    UIHolder.Visibility = Visibility.Visible;
                    InspectorDialogCaption = e.Caption;
                    e.Handled = true;
                    break;

                case ParentControlQueryAction.Remove:
                    UIHolder.Content = null;
                    UIHolder.Visibility = Visibility.Collapsed;
                    InspectorDialogCaption = string.Empty;
                    e.Handled = true;
                    break;
            }
        }
        /// <summary>
        /// When the holder becomes hidden by any route, its content is dropped just as the Remove
        /// query does, so hidden settings UI is not kept attached.
        /// </summary>
        private void OnUIHolderIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is UIElement)
            {
                if ((bool)e.NewValue == false)
                {
                    ContentControl UIHolder = Resources["SettingsExternalUIHolder"] as ContentControl;
                    if (UIHolder != null)
                    {
                        UIHolder.Content = null;
                    }
                }
            }
        }

        /// <summary>
        /// Only a PanAndZoomCalculator can receive the new canvas size; after that,
        /// ResizeMotionCanvas lays out the drawing layers from the calculator's ContentRect.
        /// </summary>
        private void MediaCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is MontageTemplateEditorModel
                 && (DataContext as MontageTemplateEditorModel).PanZoomModel != null
                 && (DataContext as MontageTemplateEditorModel).PanZoomModel.PnZCal is PanAndZoomCalculator)
            {
                ((DataContext as MontageTemplateEditorModel).PanZoomModel.PnZCal as PanAndZoomCalculator).CanvasSize = e.NewSize;
                ResizeMotionCanvas();
            }
        }
        /// <summary>
        /// Stores the preview area size in the model, then rebalances the column stars. The
        /// calculator gets the new size here only while FitZoomSelectedIndex is 0, unlike
        /// MediaCanvas_SizeChanged, which passes it on at any zoom choice.
        /// </summary>
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is MontageTemplateEditorModel)
            {
                var model = DataContext as MontageTemplateEditorModel;
                model.CanvasRectWidth = e.NewSize.Width;
                model.CanvasRectHeight = e.NewSize.Height;
                // A delta of 0 only turns the current actual widths into star proportions, for
                // example 300 and 900 pixels become 0.25* and 0.75*, and this happens only while
                // both columns are at or above their minimum widths.
                ArrangeWorkGrid(0);
            }
            if (DataContext is MontageTemplateEditorModel
                 && (DataContext as MontageTemplateEditorModel).PanZoomModel != null
                 && (DataContext as MontageTemplateEditorModel).PanZoomModel.PnZCal is PanAndZoomCalculator
                 && (DataContext as MontageTemplateEditorModel).FitZoomSelectedIndex == 0)
            {
                ((DataContext as MontageTemplateEditorModel).PanZoomModel.PnZCal as PanAndZoomCalculator).CanvasSize = e.NewSize;
            }
        }

        /// <summary>
        /// Sizes and places the grid canvas and the motion canvas from the calculator's
        /// ContentRect. PanZoomModel and its PnZCal must be set and must be a PanAndZoomCalculator,
        /// since the as-cast result is dereferenced without a check.
        /// </summary>
        private void ResizeMotionCanvas()
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            if (model == null)
                return;
            Point topLeft = (model.PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect.TopLeft;
            this.gridCanvas.Width = (model.PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect.Width;
            this.gridCanvas.Height = (model.PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect.Height;
            // A negative top-left, which occurs when the content is larger than the view, is
            // clamped to 0 on each axis; for example (-40, 20) puts the grid canvas at Left 0, Top
            // 20.
            Canvas.SetLeft(this.gridCanvas, (topLeft.X < 0 ? 0 : topLeft.X));
            Canvas.SetTop(this.gridCanvas, (topLeft.Y < 0 ? 0 : topLeft.Y));

            // The motion canvas grid takes the model's preview canvas size, and the canvas itself
            // is told both that size and the content rectangle size, so it can map between the
            // two.
            this.motionCanvasGrid.Width = model.PreviewCanvasWidth;
            this.motionCanvasGrid.Height = model.PreviewCanvasHeight;
            this.motionCanvas.Resize(model.PreviewCanvasWidth, model.PreviewCanvasHeight, (model.PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect.Width,
                (model.PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect.Height);
            Canvas.SetLeft(this.motionCanvasGrid, 0);
            Canvas.SetTop(this.motionCanvasGrid, 0);
            // Forces a synchronous layout pass, so code that reads ActualWidth or ActualHeight
            // afterwards sees the new sizes instead of the previous ones.
            InlayGrid.UpdateLayout();
        }

        /// <summary>
        /// Call this method on window resizing or thumb dragging. It returns true if the requested new widths are legal and widths are redistributed. otherwise returns false.
        /// </summary>
        /// <param name="delta">>0 when the SplitterThumb is dragged to right </param>
        private bool ArrangeWorkGrid(double delta)
        {
            // Only the browser and inlay columns share the star total, so their combined actual
            // width is the basis for the new proportions.
            var currBrowserWidth = BrowserColumn.ActualWidth;
            var currInlayWidth = InlayColumn.ActualWidth;
            var workGridWidth = currBrowserWidth + currInlayWidth; // excludes settings column

            // see if redistributing widths result in violations of starting columns' minimum widths.
            if (currBrowserWidth + delta >= BrowserColumn.MinWidth && currInlayWidth - delta >= InlayColumn.MinWidth)
            {
                // update the Grid.Column's widths
                currBrowserWidth = currBrowserWidth + delta;
                currInlayWidth = currInlayWidth - delta;
                // Each star value is the column's share of the two-column total, so the pair
                // always sums to 1. Example: widths 300 and 900 with mins 200 and 400 and delta
                // 150 give 450/1200 = 0.375* and 750/1200 = 0.625*, while delta -150 would leave
                // the browser at 150, below its 200 minimum, so the method returns false and
                // changes nothing.
                this.BrowserColumn.Width = new GridLength(currBrowserWidth / workGridWidth, GridUnitType.Star);
                this.InlayColumn.Width = new GridLength(currInlayWidth / workGridWidth, GridUnitType.Star);
                return true;
            }

            return false;
        }
        /// <summary>
        /// Compares the explicit Width values, not ActualWidth, so the clamp acts only when both
        /// grids have a set width, because a comparison with NaN is false. When the window is
        /// maximized, the browser column is first reset to its minimum share of the total.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (MainGrid.Width < WorkGrid.Width)
            {
                WorkGrid.Width = MainGrid.Width;
            }
            // The control must be inside a Window here, because the result of GetWindow is used
            // without a null check.
            Window fromWindows = Window.GetWindow(MainGrid);
            if (fromWindows.WindowState == WindowState.Maximized)
            {
                // Example: a minimum of 200 and a current total of 1200 give the browser column
                // 0.1667*, while the inlay column keeps its star value, so the split shifts toward
                // the inlay.
                this.BrowserColumn.Width = new GridLength(BrowserColumn.MinWidth / (BrowserColumn.ActualWidth + InlayColumn.ActualWidth), GridUnitType.Star);
            }
            var currBrowserWidth = BrowserColumn.ActualWidth;

            // stop here if the width change of the MainGrid guarentees no limitation breach of the StartingCol's widths.
            if (currBrowserWidth > BrowserColumn.MinWidth)
            {
                return;
            }
            // The delta is positive, so the browser column grows back to its minimum and the inlay
            // column gives up the same width; ArrangeWorkGrid refuses the shift if it would push
            // the inlay below its own minimum.
            ArrangeWorkGrid(BrowserColumn.MinWidth - currBrowserWidth);

        }

        /// <summary>
        /// Handle the grid splitter between inlay and settings drag change
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // HorizontalChange is positive when the thumb moves right, so the browser column grows
            // and the inlay column shrinks; a drag step that would break either minimum width is
            // ignored.
            ArrangeWorkGrid(e.HorizontalChange);
        }
        /// <summary>
        /// True from a left button press on the canvas until release or until the pointer leaves
        /// the view; it also makes the rendering handler show the closed hand instead of the open
        /// hand.
        /// </summary>
        bool _dragPreview = false;
        /// <summary>
        /// Last pointer position in canvasRect coordinates; Canvas_MouseMove overwrites it on each
        /// move, so each scroll step uses only the movement since the previous event.
        /// </summary>
        Point _mouseDownPoint;
        /// <summary>
        /// Runs on every rendered frame. The hand cursor is set only when the preview can scroll,
        /// the pointer tool is active, no resize handle or graphic is under edit and no inspector
        /// item is selected. Otherwise the cursor is left as it is, so the canvas's own cursors
        /// apply.
        /// </summary>
        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            if (model != null &&
                model.PreviewScrollBarVis == ScrollBarVisibility.Visible &&
                this.motionCanvas.Tool == ShapeToolType.Pointer &&
                this.motionCanvas.HandleNumber < 0 &&
                this.motionCanvas.GraphicsObject == null &&
                model.Inspector_SelectedIndex == -1)
            {
                Uri uri;
                if (_dragPreview == false)
                {
                    uri = new Uri("pack://application:,,,/X_MontageTemplateEditor;component/Cursor/openhand.cur");
                }
                else
                {
                    uri = new Uri("pack://application:,,,/X_MontageTemplateEditor;component/Cursor/closedhand.cur");
                }
                var cursorResource = Application.GetResourceStream(uri);
                var cursor = new System.Windows.Input.Cursor(cursorResource.Stream);
                this.motionCanvas.Cursor = cursor;
                // The inner clip edit canvas gets the same cursor, so the hand also shows while
                // the pointer is over that layer.
                this.motionCanvas.m_montageTemplateClipEditCanvas.Cursor = cursor;
                return;
            }

        }
        /// <summary>
        /// Records where the drag starts and captures the mouse on the motion canvas, so move
        /// events keep arriving even when the pointer crosses child elements.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point ptMouseDown = e.GetPosition(canvasRect);
            this._mouseDownPoint = ptMouseDown;
            this._dragPreview = true;
            this.motionCanvas.CaptureMouse();
        }

        /// <summary>
        /// Pans the preview by dragging. Leaving either the canvasRect bounds or the scroll
        /// viewer's visible area ends the drag and releases the capture, so panning stops at the
        /// edge of the view instead of continuing under capture.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._dragPreview == false)
            {
                return;
            }
            Point ptMouseMove = e.GetPosition(canvasRect);
            Point ptMouseMove1 = e.GetPosition(scrollViewer);
            bool iscontains = ptMouseMove.X >= 0 && ptMouseMove.Y >= 0 && ptMouseMove.X <= canvasRect.ActualWidth && ptMouseMove.Y <= canvasRect.ActualHeight;
            bool iscontains1 = ptMouseMove1.X >= 0 && ptMouseMove1.Y >= 0 && ptMouseMove1.X <= scrollViewer.ActualWidth && ptMouseMove1.Y <= scrollViewer.ActualHeight;
            if (!(iscontains && iscontains1))
            {
                this._dragPreview = false;
                this.motionCanvas.ReleaseMouseCapture();
                return;
            }
            // The offsets run opposite to the pointer: moving the mouse 10 pixels right gives
            // offsetX = -10, so the horizontal offset drops by 10 and the content follows the
            // pointer.
            var offsetX = this._mouseDownPoint.X - ptMouseMove.X;
            var offsetY = this._mouseDownPoint.Y - ptMouseMove.Y;
            this._mouseDownPoint = ptMouseMove;
            this.scrollViewer.ScrollToVerticalOffset(this.scrollViewer.VerticalOffset + offsetY);
            this.scrollViewer.ScrollToHorizontalOffset(this.scrollViewer.HorizontalOffset + offsetX);
        }

        /// <summary>
        /// Ends the pan and releases the capture taken in Canvas_MouseLeftButtonDown.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this._dragPreview = false;
            this.motionCanvas.ReleaseMouseCapture();
        }

        /// <summary>
        /// Moves keyboard focus to the nearest focusable element at or above the clicked element by
        /// climbing the visual tree; if no ancestor is focusable, the loop ends with null and that
        /// null is passed to Keyboard.Focus.
        /// </summary>
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            UIElement originalElement = sender as UIElement;
            UIElement originalSource = e.OriginalSource as UIElement;
            while (originalSource != null && !originalSource.Focusable)
                originalSource = VisualTreeHelper.GetParent(originalSource) as UIElement;
            Keyboard.Focus(originalSource);
        }

        /// <summary>
        /// Copies the selected clip's current values from the model into the clip property bag.
        /// Document updates are switched off around the writes, so
        /// OnTheClipPropertyBagPropertyChanged returns early and the copied values are not sent
        /// back to the model as edits.
        /// </summary>
        private void UpdateSelectedClipBagProperty(MontageTemplateEditorModel model)
        {
            ValuePropertyBag bag = model.TheClipPropertyBag;
            if (bag == null)
                return;
            model.IsUpdateDocumentEnable = false;
            // Defaults in case the model leaves them unchanged; a SelectedSplitGraphIndex of -1
            // means no split graph is linked to the clip.
            bool isLinkOpacity = false;
            bool isLinkWithSplitRect = true;
            bool isLinkWithSplitRotate = true;
            int SelectedSplitGraphIndex = -1;
            // Filled by the model; the indices used below are 0 to 2 for position H, V and Z, 3
            // and 4 for size H and V, 5 for rotation and 6 for opacity, so at least seven entries
            // must be present when the call returns true.
            List<double> list = new List<double>();

            // model.isLinkSize is passed by reference, so the model writes the size link state
            // straight into its own field, and the lines below read it back from there.
            if (model.GetSelectedClipBagProperty(ref list, ref isLinkOpacity, ref SelectedSplitGraphIndex, ref isLinkWithSplitRect, ref model.isLinkSize, ref isLinkWithSplitRotate))
            {
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.PositionH)).TextToValue(list[0].ToString(CultureInfo.InvariantCulture));
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.PositionV)).TextToValue(list[1].ToString(CultureInfo.InvariantCulture));
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.PositionZ)).TextToValue(list[2].ToString(CultureInfo.InvariantCulture));
                (bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkWithSplitShape_Position)) as ValuePropertyBool).Value = (SelectedSplitGraphIndex == -1) ? false : isLinkWithSplitRect;
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkWithSplitShape_Position)).Enabled = !(SelectedSplitGraphIndex == -1);

                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeH)).TextToValue(list[3].ToString(CultureInfo.InvariantCulture));
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeV)).TextToValue(list[4].ToString(CultureInfo.InvariantCulture));
                (bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkWithSplitShape_Size)) as ValuePropertyBool).Value = (SelectedSplitGraphIndex == -1) ? false : model.isLinkSize;
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkWithSplitShape_Size)).Enabled = !(SelectedSplitGraphIndex == -1);

                // The rotation is shown with its sign flipped, for example a model angle of 30
                // appears as -30; OnTheSplitGraphBagPropertyChanged applies the same flip to
                // rectangle-based graphics.
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.RotateAngle)).TextToValue((-list[5]).ToString(CultureInfo.InvariantCulture));
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.OpacityValue)).TextToValue((list[6]).ToString(CultureInfo.InvariantCulture));
                (bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkWithSplitShape_Rotation)) as ValuePropertyBool).Value = (SelectedSplitGraphIndex == -1) ? false : isLinkWithSplitRotate;
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkWithSplitShape_Rotation)).Enabled = !(SelectedSplitGraphIndex == -1);
                // The opacity value can be edited only while opacity is not linked, and the link
                // option itself is available only when a split graph is selected.
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.OpacityValue)).Enabled = !isLinkOpacity;
                (bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkOpacity)) as ValuePropertyBool).Value = isLinkOpacity;
                bag.GetProperty(EnumHelper.GetStringValue(PropertyID.LinkOpacity)).Enabled = !(SelectedSplitGraphIndex == -1);
                // The bag is refreshed once after all the writes rather than after each property.
                model.RefreshValuePropertyBag();
                
            }

            // Updates are switched back on even when the model reports no selected clip values.
            model.IsUpdateDocumentEnable = true;
        }

        #endregion Attached Events

        #region Model bindings
        /// <summary>
        /// Handler for Model PropertyChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender must be the model; each case reads its state from this reference, not
            // from DataContext.
            MontageTemplateEditorModel model = sender as MontageTemplateEditorModel;

            switch (e.PropertyName)
            {
                case "InputPropList":
                    {
                        // Regenerates the inspector's item containers so that a changed input
                        // property list shows up.
                        Inspector.Items.Refresh();
                    }
                    break;
                case "SelectedGraph":
                    {
                        // A null selection clears the canvas. Otherwise SetProperties fills the
                        // split graph bag with document updates switched off, so those writes do
                        // not come back through OnTheSplitGraphBagPropertyChanged as moves. The
                        // clip bag and the external graph list are refreshed in both cases.
                        SplitGraph graph = model.SelectedGraph;
                        if (graph == null)
                        {
                            this.motionCanvas.Clear();
                        }
                        else
                        {
                            model.IsUpdateDocumentEnable = false;
                            SetProperties(graph);
                            model.IsUpdateDocumentEnable = true;
                        }

                        UpdateSelectedClipBagProperty(model);
                        this.motionCanvas.SetExternSplitGraphList(model.GetExternSplitGraphItem());
                    }
                    break;

                case "PanZoomModelChange":
                    {
                        // Re-lays out the drawing layers, shows the zoom factor, and restarts the
                        // timer with Stop then Start, so the display stays up until 2.5 seconds
                        // after the last of a run of zoom changes.
                        ResizeMotionCanvas();
                        if (!WorkGrid.Children.Contains(ZoomFactorDisplay))
                        {
                            WorkGrid.Children.Add(ZoomFactorDisplay);
                        }
                        _PnZRemoverTimer.Stop();
                        _PnZRemoverTimer.Start();
                    }
                    break;
                case "ClipPipInfo":
                    {
                        // The canvas always receives the clip information, even when it is null;
                        // the clip bag is refilled only when there is a clip to read from.
                        this.motionCanvas.SetPipInfo(model.ClipPipInfo, model.Sequence);
                        if (model.ClipPipInfo != null)
                        {
                            UpdateSelectedClipBagProperty(model);
                        }
                    }
                    break;
                case "MotionTrackPath":
                    {
                        this.motionCanvas.SetMotionTrackPath(model.MotionTrackPath);
                        break;
                    }
                case "MotionTrackResult":
                    {
                        // Rebuilds the result strip from scratch: each result becomes a fixed
                        // timeline item with no thumbs and no moving, holding an orange
                        // MotionPathResult bound to the result item. MotionTrackResult must not be
                        // null for the foreach.
                        MotionPathList.Children.Clear();
                        foreach (TimelinePanelItem item in model.MotionTrackResult)
                        {
                            TimelineItem temptl = new TimelineItem();
                            temptl.SetValue(TimelinePanel.DurationProperty, item.Duration);
                            temptl.SetValue(TimelinePanel.StartTimeProperty, item.StartTime);
                            temptl.IsLeftThumbVisible = false;
                            temptl.IsRightThumbVisible = false;
                            temptl.AllowMove = false;
                            temptl.IsHighlighted = false;
                            MotionPathResult tempMotionPathResult = new MotionPathResult();
                            tempMotionPathResult.DataContext = item;
                            tempMotionPathResult.Background = new SolidColorBrush(Colors.Orange);
                            temptl.Content = tempMotionPathResult;
                            MotionPathList.Children.Add(temptl);
                        }
                        break;
                    }

                case "PipEditEnable":
                    {
                        // Switches the canvas between editing the clip and editing split graphs,
                        // and selects the matching bag tab, so exactly one of the two tabs is
                        // selected.
                        this.motionCanvas.MontageTemplateEditModeValue = (model.PipEditEnable == true) ? MontageTemplateEditMode.ClipPropertyEditMode : MontageTemplateEditMode.SplitGraphEditMode;
                        this.splitGraphPropertyBag.IsSelected = model.PipEditEnable ? false : true;
                        this.clipPropertyBag.IsSelected = model.PipEditEnable ? true : false;
                        break;
                    }

                case "FitZoomSelectedIndex":
                    {
                        // The selected entry's Tag must be a FitZoomEnum, because .Value is read
                        // from the nullable cast below; the index must also be within
                        // FitZoomComboList.
                        var fitZoomEnum = model.FitZoomComboList[model.FitZoomSelectedIndex].Tag as FitZoomEnum?;
                        if (!(this.DataContext is MontageTemplateEditorModel
                     && (this.DataContext as MontageTemplateEditorModel).PanZoomModel != null
                     && (this.DataContext as MontageTemplateEditorModel).PanZoomModel.PnZCal is PanAndZoomCalculator))
                            break;
                        // FitZoomEnum2Double returns -1 for the fit choice, which switches the
                        // calculator to Fit mode; any other value is set as an explicit zoom
                        // factor. IsNeedZoom is set first in both cases.
                        double thisZoomFactor = model.FitZoomEnum2Double(fitZoomEnum.Value);
                        model.PanZoomModel.PnZCal.IsNeedZoom = true;
                        if (thisZoomFactor == -1)
                        {
                            model.PanZoomModel.PnZCal.ZoomMode = ZoomModes.Fit;
                        }
                        else
                        {
                            model.PanZoomModel.PnZCal.ZoomFactor = thisZoomFactor;
                        }
                    }
                    break;
                case "ExternSplitGraph":
                    {
                        // Passes the model's current external split graphs to the canvas for
                        // display.
                        this.motionCanvas.SetExternSplitGraphList(model.GetExternSplitGraphItem());
                    }
                    break;
                case "SplitGraphAspectRatio":
                    {
                        // Reshapes the selected graphic to the chosen aspect ratio while keeping
                        // it inside its current size. Item 0 and a ratio of 0 are skipped.
                        // Example: content 1000x500 with size 50% x 40% gives 500x200 pixels;
                        // ratio 16/9 gives min(355.6, 500) = 355.6 wide by 200 high, so Resize
                        // receives 0.3556 and 0.4.
                        if (this.motionCanvas.GraphicsObject != null)
                        {
                            ValuePropertyBag tempBag = model.TheSplitGraphBag;
                            if (tempBag != null)
                            {
                                ValuePropertyItemList tempAspectRatioProperty = tempBag.GetProperty(EnumHelper.GetStringValue(PropertyID.AspectRatio)) as ValuePropertyItemList;
                                if (tempAspectRatioProperty != null && tempAspectRatioProperty.SelectedItem > 0)
                                {
                                    double tempAspectRatio = model.GetAspectRatio(tempAspectRatioProperty.SelectedItem);
                                    if (tempAspectRatio != 0.0)
                                    {
                                        GraphicsBase tempGraphics = this.motionCanvas.GraphicsObject;
                                        GraphicsRectangleBase tempGraphicsRectangleBase = tempGraphics as GraphicsRectangleBase;
                                        // Returning here leaves the handler; since nothing follows
                                        // the switch, this has the same effect as break.
                                        if (tempGraphicsRectangleBase == null)
                                            return;
                                        ValuePropertyDouble tempWidth = tempBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeH)) as ValuePropertyDouble;
                                        ValuePropertyDouble tempHeight = tempBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeV)) as ValuePropertyDouble;
                                        double tempContentRectWidth = this.motionCanvas.PreviewContentRectWidth;
                                        double tempContentRectHeight = this.motionCanvas.PreviewContentRectHeight;
                                        double tempOriginRectWidth = tempWidth.Value * this.motionCanvas.PreviewContentRectWidth / 100;
                                        double tempOriginRectHeight = tempHeight.Value * this.motionCanvas.PreviewContentRectHeight / 100;
                                        double tempRectWidth = Math.Min(tempAspectRatio * tempOriginRectHeight, tempOriginRectWidth);
                                        double tempRectHeight = tempRectWidth / tempAspectRatio;
                                        tempGraphicsRectangleBase.Resize(tempRectWidth / tempContentRectWidth, tempRectHeight / tempContentRectHeight,
                                          tempContentRectWidth, tempContentRectHeight);

                                        // Converts the resized graphic back to a SplitGraph
                                        // through the overload for its concrete type. Heart and
                                        // Moon are tested before the general GraphicsUnique; if no
                                        // type matches, newSplitGraph stays null and is passed on
                                        // as null.
                                        SplitGraph newSplitGraph = null;
                                        GraphicsEllipse tempGraphicsEllipse = tempGraphicsRectangleBase as GraphicsEllipse;
                                        GraphicsRectangle tempGraphicsRectangle = tempGraphicsRectangleBase as GraphicsRectangle;
                                        GraphicsUnique tempGraphicsUnique = tempGraphicsRectangleBase as GraphicsUnique;
                                        if (tempGraphicsEllipse != null)
                                        {
                                            // we don't need to map the video coordinate to graph coordinate
                                            newSplitGraph = this.motionCanvas.GraphicsTransSplitGraph(tempGraphicsEllipse, tempContentRectWidth, tempContentRectHeight);
                                        }
                                        else if (tempGraphicsRectangle != null)
                                        {
                                            newSplitGraph = this.motionCanvas.GraphicsTransSplitGraph(tempGraphicsRectangle, tempContentRectWidth, tempContentRectHeight);
                                        }
                                        else if (tempGraphicsUnique != null)
                                        {
                                            GraphicsHeart tempGraphicsHeart = tempGraphicsUnique as GraphicsHeart;
                                            GraphicsMoon tempGraphicsMoon = tempGraphicsUnique as GraphicsMoon;
                                            if (tempGraphicsHeart != null)
                                            {
                                                newSplitGraph = this.motionCanvas.GraphicsTransSplitGraph(tempGraphicsHeart, tempContentRectWidth, tempContentRectHeight);
                                            }
                                            else if (tempGraphicsMoon != null)
                                            {
                                                newSplitGraph = this.motionCanvas.GraphicsTransSplitGraph(tempGraphicsMoon, tempContentRectWidth, tempContentRectHeight);
                                            }
                                            else
                                            {
                                                newSplitGraph = this.motionCanvas.GraphicsTransSplitGraph(tempGraphicsUnique, tempContentRectWidth, tempContentRectHeight);
                                            }
                                        }
                                        // Redraws, copies the graphic's state into the SplitGraph,
                                        // and then commits it with changing set to false, so the
                                        // document records a finished edit.
                                        this.motionCanvas.GraphicsObject.RefreshDrawing();
                                        this.motionCanvas.ChangeSplitGraphValue(ref newSplitGraph, this.motionCanvas.GraphicsObject);
                                        model.MoveGraph(newSplitGraph, false);
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion Model bindings

        #region TheSplitGraph and TheClipPropertyBag Bindings
        #region Split Graph Binding
        /// <summary>
        /// Splits the packed value into four bytes by mask and shift, then passes them to FromArgb
        /// as the lowest byte, the highest, the second and the third, so alpha comes from bits 0 to
        /// 7, red from 24 to 31, green from 16 to 23 and blue from 8 to 15. Masking keeps each
        /// value within 0 to 255, so Convert.ToByte cannot overflow. SetProperties uses only R, G
        /// and B.
        /// </summary>
        private Color RGB(UInt32 color)
        {
            // color is little endian D3D9/10 A B G R
            byte a = Convert.ToByte((0xFF000000 & color) >> 24);
            byte r = Convert.ToByte((0x00FF0000 & color) >> 16);
            byte g = Convert.ToByte((0x0000FF00 & color) >> 8);
            byte b = Convert.ToByte((0x000000FF & color));

            return Color.FromArgb(b, a, r, g);
        }
        /// <summary>
        /// Writes a split graph's geometry and style into the split graph bag and selects it on the
        /// canvas. Callers switch document updates off around it, so these writes are not echoed
        /// back as edits. It does nothing for a null graph or a missing bag, and DataContext must
        /// be the model.
        /// </summary>
        private void SetProperties(SplitGraph graph)
        {
            if (graph == null) return;

            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            ValuePropertyBag thePropertyBag = model.TheSplitGraphBag;
            if (thePropertyBag == null) return;
            bool isLineOrCurve = graph.IsLineOrCurve();
            this.motionCanvas.SetGraphicsObject(graph);
            if (this.motionCanvas.GraphicsObject != null)
            {
                this.motionCanvas.GraphicsObject.IsSelected = !(model.PipEditEnable);
            }
            // Shapes may be positioned up to 200% off center and lines or curves up to 100%.
            double min = -200;
            double max = 200;
            if (isLineOrCurve)
            {
                min = -100;
                max = 100;
            }
            ValuePropertyDouble PositionH = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.PositionH)) as ValuePropertyDouble;
            ValuePropertyDouble PositionV = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.PositionV)) as ValuePropertyDouble;
            ValuePropertyDouble PositionZ = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.PositionZ)) as ValuePropertyDouble;
            PositionV.MinRange = PositionH.MinRange = min;
            PositionV.MaxRange = PositionH.MaxRange = max;
            // The center point is normalized from 0 to 1 with Y growing down, and the bag shows a
            // percentage offset from the middle with Y growing up; for example a center of (0.75,
            // 0.2) shows as H 25 and V 30.
            double ValueH = (graph.CenterPoint.X - 0.5) * 100;
            double ValueV = (0.5 - graph.CenterPoint.Y) * 100;
            PositionH.TextToValue(ValueH.ToString(CultureInfo.InvariantCulture));
            PositionV.TextToValue(ValueV.ToString(CultureInfo.InvariantCulture));


            ValuePropertyBase SizeH = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeH));
            ValuePropertyBase SizeV = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SizeV));
            // Lines and curves have no editable size: both size fields are disabled and reset to
            // their defaults, and the aspect ratio entry is hidden.
            SizeV.Enabled = SizeH.Enabled = !isLineOrCurve;

            thePropertyBag.GetProperty(StringTranslator.GetString("MontageTemplate.PropertyBag.AspectRatio")).Visible = !isLineOrCurve;
            if (isLineOrCurve)
            {
                SizeH.ResetValueToDefault();
                SizeV.ResetValueToDefault();
            }
            else
            {
                // Every graphic that is not a line or curve is taken to be a GraphicsRectangleBase
                // here, since the cast result is used without a check.
                GraphicsRectangleBase tempGraphicsRectangleBase = this.motionCanvas.GraphicsObject as GraphicsRectangleBase;
                double tempValueH = 1.0;
                double tempValueV = 1.0;
                // Reads width and height as fractions of the content rectangle, and the next lines
                // turn them into percentages, for example 0.5 becomes 50.
                tempGraphicsRectangleBase.GetRectangleWidthRatioAndHeightRatio(ref tempValueH, ref tempValueV, this.motionCanvas.PreviewContentRectWidth, this.motionCanvas.PreviewContentRectHeight);
                tempValueH *= 100;
                tempValueV *= 100;
                SizeH.TextToValue(tempValueH.ToString(CultureInfo.InvariantCulture));
                SizeV.TextToValue(tempValueV.ToString(CultureInfo.InvariantCulture));

                ValuePropertyItemList aspectRatio = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.AspectRatio)) as ValuePropertyItemList;
                if (aspectRatio != null)
                {
                    // Computes the shape's pixel aspect ratio, for example content 1920x1080 at
                    // 50% x 50% gives 960/540, about 1.778. The first list entry equal to the
                    // model's string is selected; if nothing matches, or the string is empty, the
                    // selection stays unchanged.
                    double tempAspectRatio = (this.motionCanvas.PreviewContentRectWidth * tempValueH) / (this.motionCanvas.PreviewContentRectHeight * tempValueV);
                    string tempModelAspectRatio = model.GetAspectRatioString(tempAspectRatio);
                    if (!string.IsNullOrEmpty(tempModelAspectRatio))
                    {
                        for (int i = 0; i < aspectRatio.Count; i++)
                        {
                            if (tempModelAspectRatio.Equals(aspectRatio[i]))
                            {
                                aspectRatio.SelectedItem = i;
                                break;
                            }
                        }
                    }
                }
            }

            // Only R, G and B of this color are used below; the bag color is rebuilt with a fixed
            // alpha of 255.
            Color borderColor = RGB(graph.BorderColor);
            double borderWidth = graph.BorderWidth;

            ValuePropertyBase Angle = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.RotateAngle));
            Angle.TextToValue(graph.RotateAngle.ToString(CultureInfo.InvariantCulture));

            thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.BorderWidth)).TextToValue(borderWidth.ToString(CultureInfo.InvariantCulture));
            thePropertyBag.GetProperty(StringTranslator.GetString("MontageTemplate.PropertyBag.Stereoscopic")).Visible = !isLineOrCurve;
            ValuePropertyBase SwivelAngle = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.SwivelAngle));
            SwivelAngle.Enabled = !isLineOrCurve;
            SwivelAngle.TextToValue(graph.SwivelAngle.ToString(CultureInfo.InvariantCulture));
            ValuePropertyBase TiltAngle = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.TiltAngle));
            TiltAngle.Enabled = !isLineOrCurve;
            TiltAngle.TextToValue(graph.TiltAngle.ToString(CultureInfo.InvariantCulture));

            ValuePropertyBase OpacityV = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.OpacityValue));
            OpacityV.TextToValue(graph.BorderOpacity.ToString(CultureInfo.InvariantCulture));

            // Lines and curves may not go below width 1; OnTheSplitGraphBagPropertyChanged also
            // sets them back to 1 when their width reaches 0.
            thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.BorderWidth)).SetMinRange(isLineOrCurve ? 1 : 0);

            ValuePropertyColor colorProperty = thePropertyBag.GetProperty(EnumHelper.GetStringValue(PropertyID.BorderColor)) as ValuePropertyColor;
            if (colorProperty != null)
            {
                System.Drawing.Color color = model.ParamsToColor(string.Empty, false, 255, borderColor.R, borderColor.G, borderColor.B);
                // The new color is applied to the existing bag property through Assign rather than
                // by placing a new property in the bag.
                ValuePropertyBase spec = new ValuePropertyColor(EnumHelper.GetStringValue(PropertyID.BorderColor), "Color", string.Empty, color, true, true, false, false, null);
                colorProperty.Assign(spec);

            }
            // One refresh after all the writes updates the displayed bag.
            model.RefreshValuePropertyBag();

        }
        /// <summary>
        /// Applies one split graph bag edit to the selected graphic, converts the graphic back to a
        /// SplitGraph and, once the edit is finished, sends it to the model. It returns at once
        /// while document updates are switched off. While a property is Changing, as during a
        /// slider drag, only the on-screen graphic is updated.
        /// </summary>
        public void OnTheSplitGraphBagPropertyChanged(ValuePropertyBase sender, string propertyName)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            if (model.IsUpdateDocumentEnable == false)
                return;
            ValuePropertyBase prop = sender;
            bool changing = prop.Changing;
            bool applyToAll = false;
            if (this.motionCanvas.GraphicsObject != null)
            {
                GraphicsBase graphic = this.motionCanvas.GraphicsObject;
                // The content rectangle is centered in the canvas, so its left edge is half the
                // spare width; for example a canvas 1200 wide with content 1000 wide gives 100.
                double canvasLeft = (this.motionCanvas.ActualWidth - this.motionCanvas.PreviewContentRectWidth) / 2;
                double canvasTop = (this.motionCanvas.ActualHeight - this.motionCanvas.PreviewContentRectHeight) / 2;
                SplitGraph graph2 = null;
                GraphicsRectangleBase tempGraphicsRectangleBase = null;
                double rotateAngle = 0;
                switch (prop.ID)
                {
                    case "PositionH":
                        var PositionH = prop.ValueToText();
                        double tempValueH = double.Parse(PositionH, CultureInfo.InvariantCulture) / 100;
                        // Turns the percentage into a target X and moves by the difference from
                        // the current center. Example: value 25 with left 100 and width 1000 gives
                        // 100 + 1000 x 0.75 = 850, so a center at 600 moves 250 to the right.
                        double newAllHX = canvasLeft + this.motionCanvas.PreviewContentRectWidth * (tempValueH + 0.5) - graphic.Center.X;
                        graphic.Move(newAllHX, 0);
                        break;
                    case "PositionV":
                        var PositionV = prop.ValueToText();
                        double tempValueV = double.Parse(PositionV, CultureInfo.InvariantCulture) / 100;
                        // The vertical value is negated because the bag's Y grows upward; for
                        // example value 20 with top 50 and height 500 gives 50 + 500 x 0.3 = 200.
                        double newAllVY = canvasTop + this.motionCanvas.PreviewContentRectHeight * (-tempValueV + 0.5) - graphic.Center.Y;
                        graphic.Move(0, newAllVY);
                        break;
                    case "SizeH":
                    case "SizeV":
                        tempGraphicsRectangleBase = graphic as GraphicsRectangleBase;
                        if (tempGraphicsRectangleBase == null)
                            return;
                        double tempRatioH = 1.0;
                        double tempRatioV = 1.0;
                        // True for a width edit and false for a height edit; in the locked branch
                        // the tempSizeH and tempSizeV names then hold the edited value and the
                        // other axis, and they are swapped back when the ratios are assigned.
                        bool isSizeKey = prop.ID.Equals("SizeH");
                        
                        // With the size locked, the other axis follows so the current proportion
                        // stays the same. Example: a shape at 40% x 20% has a ratio of 2, so
                        // setting SizeH to 60 gives SizeV 30. If the derived side exceeds the
                        // maximum, it is clamped and the edited side is recomputed: with a maximum
                        // of 100, SizeH 250 gives SizeV 125, which becomes 100, and SizeH becomes
                        // 200.
                        if (prop.PropertyLocking != null && prop.PropertyLocking.IsLocked)
                        {
                            double tempWidthRatio = (tempGraphicsRectangleBase.TLPt - tempGraphicsRectangleBase.TRPt).Length / this.motionCanvas.PreviewContentRectWidth;
                            double tempHeightRatio = (tempGraphicsRectangleBase.TLPt - tempGraphicsRectangleBase.BLPt).Length / this.motionCanvas.PreviewContentRectHeight;
                            double tempRatio = isSizeKey ? tempWidthRatio / tempHeightRatio : tempHeightRatio / tempWidthRatio;
                            double tempMin = (prop as ValuePropertyDouble).MinRange;
                            double tempMax = (prop as ValuePropertyDouble).MaxRange;
                            double tempSizeH = (prop as ValuePropertyDouble).Value;
                            double tempSizeV = tempSizeH / tempRatio;
                            if (tempSizeV > tempMax)
                            {
                                tempSizeV = tempMax;
                                tempSizeH = tempSizeV * tempRatio;
                            }
                            tempRatioH = isSizeKey ? tempSizeH : tempSizeV;
                            tempRatioV = isSizeKey ? tempSizeV : tempSizeH;

                            tempRatioH /= 100;
                            tempRatioV /= 100;
                        }
                        else
                        {
                            // Unlocked: reads both current ratios, then replaces only the edited
                            // axis, so the other side keeps its size.
                            tempGraphicsRectangleBase.GetRectangleWidthRatioAndHeightRatio(ref tempRatioH, ref tempRatioV, this.motionCanvas.PreviewContentRectWidth, this.motionCanvas.PreviewContentRectHeight);
                            if (isSizeKey)
                            {
                                tempRatioH = (prop as ValuePropertyDouble).Value / 100;
                            }
                            else
                            {
                                tempRatioV = (prop as ValuePropertyDouble).Value / 100;
                            }
                        }
                        // Resize takes the width and height as fractions of the content rectangle.
                        tempGraphicsRectangleBase.Resize(tempRatioH, tempRatioV, this.motionCanvas.PreviewContentRectWidth, this.motionCanvas.PreviewContentRectHeight);
                        break;
                    case "RotateAngle":
                        var Angle = prop.ValueToText();
                        // Lines and curves store the bag angle as it is, while rectangle-based
                        // graphics store it negated, to match the sign flip in the displayed
                        // value. rotateAngle keeps the change so that the points can be rotated
                        // below. Example: a rectangle at -10 with a bag value of 30 becomes -30, a
                        // change of -20.
                        if (graphic is MontageTemplateGraphicsLine || graphic is MonatageTemplateGraphicsCurve)
                        {
                            double dAngle = double.Parse(Angle, CultureInfo.InvariantCulture);
                            rotateAngle = dAngle - graphic.RotateAngle;
                            graphic.RotateAngle = dAngle;
                        }
                        else if (graphic is GraphicsRectangleBase)
                        {
                            double oldAngle = graphic.RotateAngle;
                            graphic.RotateAngle = -double.Parse(Angle, CultureInfo.InvariantCulture);
                            rotateAngle = graphic.RotateAngle - oldAngle;
                        }
                        break;
                    case "BorderWidth":
                        var borderWidth = prop.ValueToText();
                        // The effective width follows the bag, and the drawn line width is lowered
                        // to it when larger but never raised.
                        graphic.EffectLineWidth = double.Parse(borderWidth, CultureInfo.InvariantCulture);
                        graphic.LineWidth = graphic.EffectLineWidth < graphic.LineWidth ? graphic.EffectLineWidth : graphic.LineWidth;
                        break;
                    case "BorderColor":
                        ValuePropertyColor c = prop as ValuePropertyColor;
                        if (c == null)
                            break;
                        System.Drawing.Color color = c.Value;
                        // The bag color's alpha is ignored and the object color is always fully
                        // opaque.
                        graphic.ObjectColor = Color.FromArgb(255, color.R, color.G, color.B);
                        break;
                    case "SwivelAngle":
                        var swivelAngle = prop.ValueToText();
                        if (graphic is IMontageTemplateGraphicsThreeD)
                        {
                            (graphic as IMontageTemplateGraphicsThreeD).SwivelAngle = (double.Parse(swivelAngle, CultureInfo.InvariantCulture));
                        }
                        break;
                    case "TiltAngle":
                        var tiltAngle = prop.ValueToText();
                        if (graphic is IMontageTemplateGraphicsThreeD)
                        {
                            (graphic as IMontageTemplateGraphicsThreeD).TiltAngle = (double.Parse(tiltAngle, CultureInfo.InvariantCulture));
                        }
                        break;
                    case "OpacityValue":
                        var Opacity = prop.ValueToText();
                        graphic.ObjectOpacity = double.Parse(Opacity, CultureInfo.InvariantCulture);
                        break;
                    default:
                        break;
                }
                // Apply-to-all is checked only for border width, color and opacity. Once such an
                // edit is finished, the model applies all three current bag values to every graph
                // and the handler returns without converting or moving the selected graphic.
                if (prop.ID == EnumHelper.GetStringValue(PropertyID.BorderWidth) ||
                    prop.ID == EnumHelper.GetStringValue(PropertyID.BorderColor) ||
                    prop.ID == EnumHelper.GetStringValue(PropertyID.OpacityValue))
                {
                    applyToAll = (model.TheSplitGraphBag.GetProperty(EnumHelper.GetStringValue(PropertyID.ApplytoAll)) as ValuePropertyBool).Value;
                }
                if (applyToAll && changing == false)
                {
                    System.Drawing.Color colors = (model.TheSplitGraphBag.GetProperty(EnumHelper.GetStringValue(PropertyID.BorderColor)) as ValuePropertyColor).Value;
                    Color borderColor = Color.FromArgb(255, colors.R, colors.G, colors.B);
                    UInt32 abgrBorderColor = this.motionCanvas.ParseRGB(borderColor);
                    double borderWidth = (model.TheSplitGraphBag.GetProperty(EnumHelper.GetStringValue(PropertyID.BorderWidth)) as ValuePropertyDouble).Value;
                    double objOpacity = (model.TheSplitGraphBag.GetProperty(EnumHelper.GetStringValue(PropertyID.OpacityValue)) as ValuePropertyDouble).Value;
                    model.ModifyAllGraph(borderWidth, abgrBorderColor, objOpacity);
                    return;
                }
                // A line or curve whose effective width reaches 0 is reset to width 1.
                if(graphic.EffectLineWidth == 0)
                {
                    if (this.motionCanvas.GraphicsObject is MontageTemplateGraphicsLine || this.motionCanvas.GraphicsObject is MonatageTemplateGraphicsCurve)
                    {
                        graphic.EffectLineWidth = 1;
                        graphic.LineWidth = 1;
                    }
                }
                double tempWidth = this.motionCanvas.PreviewContentRectWidth;
                double tempHeight = this.motionCanvas.PreviewContentRectHeight;
                MontageTemplateGraphicsLine tempMontageTemplateGraphicsLine = graphic as MontageTemplateGraphicsLine;
                MonatageTemplateGraphicsCurve tempMonatageTemplateGraphicsCurve = graphic as MonatageTemplateGraphicsCurve;
                tempGraphicsRectangleBase = graphic as GraphicsRectangleBase;
                GraphicsEllipse tempGraphicsEllipse = null;
                GraphicsRectangle tempMontageTemplateGraphicsRectangle = null;
                GraphicsUnique tempMontageTemplateGraphicsUnique = null;
                GraphicsHeart tempMontageTemplateGraphicsHeart = null;
                GraphicsMoon tempMontageTemplateGraphicsMoon = null;
                // For a line, the center is set to the midpoint, the ends and handle are rotated
                // about it by the angle change (degrees to radians, so 90 becomes pi/2), and the
                // center is recomputed from the rotated ends before conversion.
                if (tempMontageTemplateGraphicsLine != null)
                {
                    tempMontageTemplateGraphicsLine.Center = new Point((tempMontageTemplateGraphicsLine.Start.X + tempMontageTemplateGraphicsLine.End.X) / 2.0, (tempMontageTemplateGraphicsLine.Start.Y + tempMontageTemplateGraphicsLine.End.Y) / 2.0);
                    if (rotateAngle != 0)
                    {
                        double rad = rotateAngle / 180.0 * Math.PI;
                        tempMontageTemplateGraphicsLine.Start = GraphicsHelper.RotatePoint(tempMontageTemplateGraphicsLine.Start, rad, tempMontageTemplateGraphicsLine.Center);
                        tempMontageTemplateGraphicsLine.End = GraphicsHelper.RotatePoint(tempMontageTemplateGraphicsLine.End, rad, tempMontageTemplateGraphicsLine.Center);
                        tempMontageTemplateGraphicsLine.HandlePoint = GraphicsHelper.RotatePoint(tempMontageTemplateGraphicsLine.HandlePoint, rad, tempMontageTemplateGraphicsLine.Center);
                    }
                    tempMontageTemplateGraphicsLine.Center = new Point((tempMontageTemplateGraphicsLine.Start.X + tempMontageTemplateGraphicsLine.End.X) / 2.0, (tempMontageTemplateGraphicsLine.Start.Y + tempMontageTemplateGraphicsLine.End.Y) / 2.0);
                    graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempMontageTemplateGraphicsLine, tempWidth, tempHeight);
                }
                else if (tempMonatageTemplateGraphicsCurve != null)
                {
                    // A curve rotates all its points, including its center and tangent points,
                    // about CurvePoint rather than its center; afterwards the center is reset to
                    // the midpoint of the start and end points.
                    if (rotateAngle != 0)
                    {
                        double rad = rotateAngle / 180.0 * Math.PI;
                        tempMonatageTemplateGraphicsCurve.Start = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.Start, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                        tempMonatageTemplateGraphicsCurve.End = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.End, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                        tempMonatageTemplateGraphicsCurve.HandlePoint = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.HandlePoint, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                        tempMonatageTemplateGraphicsCurve.Center = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.Center, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                        tempMonatageTemplateGraphicsCurve.ControlPoint = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.ControlPoint, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                        tempMonatageTemplateGraphicsCurve.StartTangentsPoint = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.StartTangentsPoint, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                        tempMonatageTemplateGraphicsCurve.EndTangentsPoint = GraphicsHelper.RotatePoint(tempMonatageTemplateGraphicsCurve.EndTangentsPoint, rad, tempMonatageTemplateGraphicsCurve.CurvePoint);
                    }
                    tempMonatageTemplateGraphicsCurve.Center = new Point((tempMonatageTemplateGraphicsCurve.Start.X + tempMonatageTemplateGraphicsCurve.End.X) / 2.0, (tempMonatageTemplateGraphicsCurve.Start.Y + tempMonatageTemplateGraphicsCurve.End.Y) / 2.0);
                    graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempMonatageTemplateGraphicsCurve, tempWidth, tempHeight);
                }
                else if (tempGraphicsRectangleBase != null)
                {
                    // Rectangle-based graphics turn by the change with Rotate; rectangles, hearts,
                    // moons and other GraphicsUnique shapes also rotate their points about their
                    // center, while ellipses only use Rotate. Heart and Moon are tested before the
                    // general GraphicsUnique.
                    if (rotateAngle != 0)
                    {
                        tempGraphicsRectangleBase.Rotate(rotateAngle);
                    }
                    tempGraphicsEllipse = tempGraphicsRectangleBase as GraphicsEllipse;
                    tempMontageTemplateGraphicsRectangle = tempGraphicsRectangleBase as GraphicsRectangle;
                    tempMontageTemplateGraphicsUnique = tempGraphicsRectangleBase as GraphicsUnique;
                    if (tempGraphicsEllipse != null)
                    {
                        graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempGraphicsEllipse, tempWidth, tempHeight);
                    }
                    else if (tempMontageTemplateGraphicsRectangle != null)
                    {
                        if (rotateAngle != 0)
                        {
                            tempMontageTemplateGraphicsRectangle.RotatePoint(rotateAngle, tempMontageTemplateGraphicsRectangle.Center);
                        }
                        graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempMontageTemplateGraphicsRectangle, tempWidth, tempHeight);
                    }
                    else if (tempMontageTemplateGraphicsUnique != null)
                    {

                        tempMontageTemplateGraphicsHeart = tempMontageTemplateGraphicsUnique as GraphicsHeart;
                        tempMontageTemplateGraphicsMoon = tempMontageTemplateGraphicsUnique as GraphicsMoon;
                        if (tempMontageTemplateGraphicsHeart != null)
                        {
                            if (rotateAngle != 0)
                            {
                                tempMontageTemplateGraphicsHeart.RotatePoint(rotateAngle, tempMontageTemplateGraphicsHeart.Center);
                            }
                            graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempMontageTemplateGraphicsHeart, tempWidth, tempHeight);
                        }
                        else if (tempMontageTemplateGraphicsMoon != null)
                        {
                            if (rotateAngle != 0)
                            {
                                tempMontageTemplateGraphicsMoon.RotatePoint(rotateAngle, tempMontageTemplateGraphicsMoon.Center);
                            }
                            graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempMontageTemplateGraphicsMoon, tempWidth, tempHeight);
                        }
                        else
                        {
                            if (rotateAngle != 0)
                            {
                                tempMontageTemplateGraphicsUnique.RotatePoint(rotateAngle, tempMontageTemplateGraphicsUnique.Center);
                            }
                            graph2 = this.motionCanvas.GraphicsTransSplitGraph(tempMontageTemplateGraphicsUnique, tempWidth, tempHeight);
                        }
                    }
                }
                // The graphic is always redrawn, but the SplitGraph is updated and sent to the
                // model only when the edit is finished; graph2 stays null if the graphic matched
                // none of the branches.
                this.motionCanvas.GraphicsObject.RefreshDrawing();
                if (changing == false)
                {
                    this.motionCanvas.ChangeSplitGraphValue(ref graph2, this.motionCanvas.GraphicsObject);
                    model.MoveGraph(graph2, changing);
                }

            }
        }

        /// <summary>
        /// The events in wxf file are updated after load the sequence asynchronously. so we need to refresh them when 
        /// the loading finished. We wire and unwire the events respectively.
        /// </summary>
        /// <param name="isLoad"></param>
        private void Load_Unload_PropertyBagChangeEvent(Boolean isLoad)
        {
            // Both bags must exist, or no handler is attached or detached at all; calls must
            // alternate between true and false, because a second true call would add each handler
            // again.
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            if (model == null) return;

            ValuePropertyBag shapeEditPropertyBag = model.TheSplitGraphBag;
            ValuePropertyBag clipEditPropertyBag = model.TheClipPropertyBag;
            if (shapeEditPropertyBag == null || clipEditPropertyBag == null) return;
            // Split graph properties routed to OnTheSplitGraphBagPropertyChanged; ApplytoAll and
            // AspectRatio are not in this list, so changing them alone does not reach that
            // handler.
            PropertyID[] tempSplitGraphPropertyID = 
            {
                PropertyID.RotateAngle,
                PropertyID.BorderWidth,
                PropertyID.BorderColor,
                PropertyID.OpacityValue,
                PropertyID.SwivelAngle,
                PropertyID.TiltAngle,
                PropertyID.PositionH,
                PropertyID.PositionV,
                PropertyID.SizeH,
                PropertyID.SizeV
            };
            // A property missing from the bag is skipped, so a bag without one of these entries
            // still gets the rest attached.
            foreach (PropertyID tempPropertyID in tempSplitGraphPropertyID)
            {
                ValuePropertyBase tempValuePropertyBase = shapeEditPropertyBag.GetProperty(EnumHelper.GetStringValue(tempPropertyID));
                if (tempValuePropertyBase != null)
                {
                    if (isLoad)
                    {
                        tempValuePropertyBase.ChangeEvent += OnTheSplitGraphBagPropertyChanged;
                    }
                    else
                    {
                        tempValuePropertyBase.ChangeEvent -= OnTheSplitGraphBagPropertyChanged;
                    }
                }
            }

            // Clip properties routed to OnTheClipPropertyBagPropertyChanged, including the link
            // options that UpdateSelectedClipBagProperty enables and disables.
            PropertyID[] tempClipPropertyID = 
            {
                PropertyID.RotateAngle,
                PropertyID.OpacityValue,
                PropertyID.LinkOpacity,
                PropertyID.PositionH,
                PropertyID.PositionV,
                PropertyID.PositionZ,
                PropertyID.LinkWithSplitShape_Position,
                PropertyID.SizeH,
                PropertyID.SizeV,
                PropertyID.LinkWithSplitShape_Size,
                PropertyID.LinkWithSplitShape_Rotation
            };
            foreach (PropertyID tempPropertyID in tempClipPropertyID)
            {
                ValuePropertyBase tempValuePropertyBase = clipEditPropertyBag.GetProperty(EnumHelper.GetStringValue(tempPropertyID));
                if (tempValuePropertyBase != null)
                {
                    if (isLoad)
                    {
                        tempValuePropertyBase.ChangeEvent += OnTheClipPropertyBagPropertyChanged;
                    }
                    else
                    {
                        tempValuePropertyBase.ChangeEvent -= OnTheClipPropertyBagPropertyChanged;
                    }
                }
            }
        }

        #endregion

        #region TheClipPropertyBag Bindings
        /// <summary>
        /// Passes a clip bag edit to the model. It is ignored while document updates are switched
        /// off, which is how UpdateSelectedClipBagProperty writes without feedback. A "Changing"
        /// notification is skipped while the property is still changing; every other notification
        /// goes to the model.
        /// </summary>
        public void OnTheClipPropertyBagPropertyChanged(ValuePropertyBase sender, string propertyName)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            if (model.IsUpdateDocumentEnable == false)
                return;
            if (propertyName == "Changing")
            {
                if (sender.Changing)
                {
                    return;
                }
            }
            model.ExecutePropertyEffectChange(sender);
        }

        #endregion

        #region static commands
        /// <summary>
        /// static commands.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter must be a ShapeToolType; the model and the canvas get
            // the same tool.
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            ShapeToolType type = (ShapeToolType)(sender as Button).CommandParameter;
            model.ToolSelector = (ShapeToolType)(sender as Button).CommandParameter;
            this.motionCanvas.Tool = (ShapeToolType)(sender as Button).CommandParameter;
            // Relies on the enum order: only tools strictly between Pointer and Max turn on shape
            // creation, and Pointer leaves the flag as it was.
            if (this.motionCanvas.Tool > ShapeToolType.Pointer && this.motionCanvas.Tool < ShapeToolType.Max)
            {
                this.motionCanvas.ShapeButtonEnable = true;
            }
        }
        #endregion
        /// <summary>
        /// Attaches the bag handlers once the model's bags exist. The rendering handler is removed
        /// before it is added, so the subscription made in the constructor or an earlier load is
        /// not doubled.
        /// </summary>
        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
            Load_Unload_PropertyBagChangeEvent(true);
            CompositionTarget.Rendering -= this.CompositionTarget_Rendering;
            CompositionTarget.Rendering += this.CompositionTarget_Rendering;
        }
        /// <summary>
        /// Detaches the bag handlers and the per-frame callback. The timer's Tick handler is also
        /// detached here, and it is attached only in the constructor.
        /// </summary>
        private void _this_Unloaded(object sender, RoutedEventArgs e)
        {
            Load_Unload_PropertyBagChangeEvent(false);
            CompositionTarget.Rendering -= this.CompositionTarget_Rendering;
            _PnZRemoverTimer.Tick -= OnPnZRemoverTimerTick;
        }
        /// <summary>
        /// Marks the routed Click as handled so that it does not bubble up to the delete button's
        /// ancestors.
        /// </summary>
        private void DeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Mouse handler wrapper that calls the same code as the pointer command, for clicks that
        /// do not land on the command element.
        /// </summary>
        private void SetShapeToolToPointer(object sender, MouseButtonEventArgs e)
        {
            // can't use command, because sometimes we just click the group and not the command.
            SetShapeToolToPointerCommandExec(null);
        }

        /// <summary>
        /// Puts the tool back to the pointer only if any of the three tool states shows a drawing
        /// tool, then always clears the inspector selection, one of the conditions
        /// CompositionTarget_Rendering needs before it shows the pan cursor.
        /// </summary>
        private void ResetShapeToolAndInspector(object sender, MouseButtonEventArgs e)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            // if model is created, stop spawn new shape.
            if (model.ToolSelector != ShapeToolType.Pointer ||
                this.motionCanvas.Tool != ShapeToolType.Pointer ||
                this.motionCanvas.ShapeButtonEnable)
            {
                SetShapeToolToPointer(sender, e);
            }
            model.Inspector_SelectedIndex = -1;
        }

        /// <summary>
        /// Passes a clip edit from the canvas to the model; when the edit is committed and a split
        /// graph is selected, the graph's key frame is also updated so the clip and the graph stay
        /// linked.
        /// </summary>
        private void OnClipPropertyChanged(uint uTrackIndex, uint uClipIndex, OperatorInterpolationAction[] actions, Boolean commit)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            var linkWithGraph = commit && model.SelectedGraph != null;
            model.ExecutePropertyEffectChange(uTrackIndex, uClipIndex, actions, commit, linkWithGraph, false);

            if (linkWithGraph)
            {
                model.SplitGraphKeyFrameCommandExecute(SplitGraphKeyFrameOperator.ModifyKeyFrame, true, 0, 0, 0);
            }
        }


        private void OnShapeVideoBtnClick(object sender, RoutedEventArgs e)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            // The edit mode comes from the button's CommandParameter, which must be a
            // MontageTemplateEditMode.
            model.MontageTemplateEditModeValue = (MontageTemplateEditMode)((sender as Button).CommandParameter);
        }
        private void MotionTrackToolBtn_Click(object sender, RoutedEventArgs e)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            // Toggles the motion track tool in the model and then copies the new state to the
            // canvas, so the two always match.
            model.IsMotionTrackToolEnable = !model.IsMotionTrackToolEnable;

            this.motionCanvas.SetMotionTrackToolEnable(model.IsMotionTrackToolEnable);
        }

        private void OnMotionTrackPathChanged(uint uTrackIndex, List<Point> motionPath)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            // Passes the path drawn on the canvas for the given track to the model.
            model.ExecuteMotionPathChanged(uTrackIndex, motionPath);
        }

        private void MotionTrackBtnClick(object sender, RoutedEventArgs e)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            // The analysis mode comes from the StateButton's CommandParameter, which must be a
            // MotionTrackParaseMode.
            model.MotionTrackObjectAnalysis((MotionTrackParaseMode)((sender as StateButton).CommandParameter));
        }

        private void MotionTrackObjectDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            // Deletes the tracked object, then turns the tool off in both the model and the
            // canvas.
            model.ExecuteDeleteMotionTrackObject();
            model.IsMotionTrackToolEnable = false;
            this.motionCanvas.SetMotionTrackToolEnable(model.IsMotionTrackToolEnable);
        }

        private void OnResetMotionTrackToolEnable()
        {
            // Handles the canvas's request to switch off the motion track tool, turning it off in
            // the model and on the canvas.
            MontageTemplateEditorModel model = DataContext as MontageTemplateEditorModel;
            model.IsMotionTrackToolEnable = false;
            this.motionCanvas.SetMotionTrackToolEnable(false);
        }
    }
}
