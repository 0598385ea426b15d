/*
 * Hosts the motion-track editor view and relays its user actions to the Motion3DTrackEditorModel
 * found in DataContext. The model reports changes through OnModelPropertyChanged, which rebuilds
 * the motion path timeline, resizes the drawing canvas, redraws the selection polygon or the 3D
 * point overlay, and shows the zoom readout. A drop on the layer area is accepted only while a
 * polygon is drawn. It adds a layer through the model and keeps the drop arguments. When the
 * inspector's item containers load, the stored drop is handed to the selected row's drop zone.
 * Splitter drags resize paired grid columns in proportion.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework.WPF;
using MediaEditor;
using Motion3DTrackEditor;
using Motion3DTrackEditor.DrawTools;
using ToolType = Braveren.RenroTia.EditorComponents.Util.DrawCanvas.ShapeToolType;

namespace Motion3DTrackEditor
{
    public partial class Motion3DTrackEditorControl : UserControl
    {
        #region Members
        /// <summary>
        /// Backs the View property, with a default of null.
        /// </summary>
        public static readonly DependencyProperty ViewProperty =
        DependencyProperty.Register("View", typeof(IView), typeof(Motion3DTrackEditorControl),
            new FrameworkPropertyMetadata(null));
        private DropManager _dropManager;
        /// <summary>
        /// Drop waiting to be forwarded to the selected inspector row once its container loads;
        /// cleared after delivery.
        /// </summary>
        private DropEventArgs _dropEventArgs;
        private bool _isItemMouseOver;
        /// <summary>
        /// Seconds the zoom factor readout stays visible after the last pan or zoom change.
        /// </summary>
        private const Double _PnZRemoverTimerInterval = 2.5;
        private DispatcherTimer _PnZRemoverTimer;
        private StateButton motionItemButton;
        /// <summary>
        /// Tolerance for comparing the sample's width-to-height ratio against 4:3 and 2:1.
        /// </summary>
        private const double _roundingError = 0.0001;
        #endregion

        #region Commands
        public ModelCommand DeleteCommand
        {
            get;
            private set;
        }
        #endregion

        #region Properties
        public IView View
        {
            get { return (IView)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Looked up in Resources on every access, so it is null if the key is missing or the
        /// resource is not a Grid.
        /// </summary>
        public Grid InlayGrid
        {
            get { return Resources["InlayGrid"] as Grid; }
        }
        #endregion

        public Motion3DTrackEditorControl()
        {
            // InitializeComponent must run first, because the timer, drop manager and generator
            // hooks below use named elements such as LayerArea and Inspector.
            InitializeComponent();
            InitCommands();
            Loaded += OnLoaded;
            AddHandler(EffectNameControl.EffectNameChangedEvent, new RoutedEventHandler(OnEffectNameChanged));
            AddHandler(DropZoneControl.DeleteMotionTrackRequireEvent, new RoutedEventHandler(OnDeleteEffectRequire));
            AddHandler(MotionPathControl.MotionPathDeleteEvent, new RoutedEventHandler(OnDeleteMotionPath));
            _PnZRemoverTimer = new DispatcherTimer();
            _PnZRemoverTimer.IsEnabled = false;
            _PnZRemoverTimer.Interval = TimeSpan.FromSeconds(_PnZRemoverTimerInterval);
            _PnZRemoverTimer.Tick += new EventHandler(OnPnZRemoverTimerTick);
            _dropManager = new DropManager(LayerArea);
            _dropManager.CanDrop += OnCanDrop;
            _dropManager.Dropped += OnDropped;           
            // The layer area accepts drops without showing the drop manager's own feedback.
            _dropManager.IsShowingDropFeedback = false;
            Inspector.ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }

        /// <summary>
        /// Refuses every drop unless the canvas currently holds a polygon, so a layer can only be
        /// added after a motion region is drawn.
        /// </summary>
        private void OnCanDrop(object sender, DropEventArgs e)
        {
            e.DragEventArgs.Effects = DragDropEffects.None;
            if (motionCanvas.GraphicsObject is GraphicsPolygon)
            {
                e.DragEventArgs.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Scans every inspector row. If any row's drop zone reports DropFlags.Reject, the drop is
        /// treated as landing on an item and nothing is added. Otherwise the model adds a 2D slave
        /// layer, clears IsAddLayer and keeps the arguments in _dropEventArgs. ItemContainerLoaded
        /// later forwards them to the new row.
        /// </summary>
        private void OnDropped(object sender, DropEventArgs e)
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            _isItemMouseOver = false;
            for (int i = 0; i < Inspector.Items.Count; i++)
            {
                ListBoxItem item = Inspector.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                // Rows without a generated container, or without a ContentPresenter inside them,
                // are skipped.
                ContentPresenter itemPresenter = item != null ? FindVisualChild<ContentPresenter>(item) : null;
                if (itemPresenter != null)
                {
                    MotionTrackInspectorDropZoneControl dropZoneControl = itemPresenter.ContentTemplate.FindName("dropZoneControl", itemPresenter) as MotionTrackInspectorDropZoneControl;
                    if (dropZoneControl != null)
                    {
                        DropZoneControl drop = (dropZoneControl as FrameworkElement).FindName("drop") as DropZoneControl;
                        if (drop != null && drop.DropFlags == DropFlags.Reject)
                        {
                            _isItemMouseOver = true;
                            break;
                        }
                    }
                }
            }
            if (_isItemMouseOver == false)
            {
                model.Add2DLayerSlaveEffect();
                _dropEventArgs = e;
                model.IsAddLayer = false;
            }
        }
        /// <summary>
        /// Once containers exist, a one-shot Loaded handler is attached to each row. This is how a
        /// drop stored by OnDropped reaches a row that did not exist at drop time.
        /// </summary>
        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (Inspector.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                for (int i = 0; i < Inspector.Items.Count; i++)
                {
                    ListBoxItem item = Inspector.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    // ContainerFromIndex can return null here, and such rows are skipped.
                    if (item != null)
                        item.Loaded += new RoutedEventHandler(ItemContainerLoaded);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first descendant of the requested type,
        /// checking each child before its subtree, or null when none matches.
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj)
           where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Detaches itself so that each hooked container runs it only once. If a drop is pending,
        /// it passes the drop to the drop zone of the currently selected row and then clears it, so
        /// the same drop is delivered at most once. If the selected row has no container or drop
        /// zone yet, the drop stays pending for the next loaded container.
        /// </summary>
        void ItemContainerLoaded(object sender, RoutedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            element.Loaded -= ItemContainerLoaded;
            if (_dropEventArgs != null)
            {
                ListBoxItem item = Inspector.ItemContainerGenerator.ContainerFromIndex(Inspector.SelectedIndex) as ListBoxItem;
                ContentPresenter itemPresenter = item != null ? FindVisualChild<ContentPresenter>(item) : null;
                if (itemPresenter != null)
                {
                    MotionTrackInspectorDropZoneControl dropZoneControl = itemPresenter.ContentTemplate.FindName("dropZoneControl", itemPresenter) as MotionTrackInspectorDropZoneControl;
                    if (dropZoneControl != null)
                    {
                        DropZoneControl drop = (dropZoneControl as FrameworkElement).FindName("drop") as DropZoneControl;
                        if (drop != null)
                        {
                            drop.Dropped(sender, _dropEventArgs);
                            _dropEventArgs = null;
                        }
                    }
                }
            }
        }

        #region Methods
        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Deferred to ApplicationIdle so InitLayers runs after the dispatcher has finished
            // higher-priority work such as binding and layout.
            Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
                if (model != null)
                {
                    model.InitLayers();
                }
            }));
        }
        #region Commands
        private void InitCommands()
        {
            // Loads the command list from the assembly's XAML resource. DeleteCommand is always
            // created, but it is bound into the list and registered for this view only when the
            // resource provides a ViewCommandList.
            ResourceDictionary resDict = new ResourceDictionary();
            resDict.Source = new Uri("pack://application:,,,/X_Motion3DTrackEditor;component/Motion3DTrackEditorCommands.xaml");
            ViewCommandList commandList = resDict["Motion3DTrackEditorCommands"] as ViewCommandList;
            DeleteCommand = new ModelCommand(new ModelCommandExecute(DeleteCommandExec), null);
            if (commandList != null)
            {
                commandList.SetModelCommand("Motion3DTrackEditorCommands.Delete", DeleteCommand);
                CommandRegistry.SetViewCommands(this, commandList);
            }
        }

        private void DeleteCommandExec(object param)
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            model.DeleteCurEffect();
        }

        #endregion

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _PnZRemoverTimer.Tick -= new EventHandler(OnPnZRemoverTimerTick);
        }

        /// <summary>
        /// Acts as a one-shot timer. It stops itself and then takes the zoom readout off the work
        /// grid, if it is still there.
        /// </summary>
        private void OnPnZRemoverTimerTick(Object sender, EventArgs e)
        {
            _PnZRemoverTimer.Stop();
            if (WorkGrid.Children.Contains(ZoomFactorDisplay))
            {
                WorkGrid.Children.Remove(ZoomFactorDisplay);
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String PropName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }

        /// <summary>
        /// Dispatches on the changed model property name. Names not listed, and "EffectName", are
        /// ignored.
        /// </summary>
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "InputPropList":
                    Inspector.Items.Refresh();
                    break;
                case "EffectName":
                    break;
                case "MotionPath":

                    // The selector is rebuilt so the polygon follows the new path. The motion tool
                    // visibility is cleared only when motionItemButton has been set and a path
                    // exists.
                    ResetMotionSelector();
                    Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
                    if (motionItemButton != null)
                    {
                        if (model.MotionPath != null)
                        {
                            model.MotionBtnVis = ToolType.None;
                        }
                    }
                    break;
                case "MotionSelector":
                    Motion3DTrackEditorModel m_model = DataContext as Motion3DTrackEditorModel;
                    // A new selector choice turns motion editing back on before the canvas tool is
                    // reset.
                    m_model.MotionEditEnable = true;
                    ResetMotionSelector();
                    break;
                case "PathItems":
                    // The timeline is rebuilt from scratch. Each path item becomes a fixed
                    // TimelineItem, with no thumbs and no moving, that hosts an orange
                    // MotionPathControl bound to that item.
                    MotionPathList.Children.Clear();
                    Motion3DTrackEditorModel editorModel = DataContext as Motion3DTrackEditorModel;
                    foreach (TimelinePanelItem item in editorModel.PathItems)
                    {
                        TimelineItem t_item = new TimelineItem();
                        t_item.SetValue(TimelinePanel.DurationProperty, item.Duration);
                        t_item.SetValue(TimelinePanel.StartTimeProperty, item.StartTime);
                        t_item.IsLeftThumbVisible = false;
                        t_item.IsRightThumbVisible = false;
                        t_item.AllowMove = false;
                        t_item.IsHighlighted = false;
                        MotionPathControl motionPath = new MotionPathControl();
                        motionPath.DataContext = item;
                        motionPath.Background = new SolidColorBrush(Colors.Orange);
                        t_item.Content = motionPath;
                        MotionPathList.Children.Add(t_item);
                    }
                    break;
                case "PanZoomModelChange":
                    // Each pan or zoom change shows the readout, and Stop then Start restarts the
                    // countdown. The readout therefore disappears 2.5 seconds after the last
                    // change, not the first.
                    ResizeMotionCanvas();
                    if (!WorkGrid.Children.Contains(ZoomFactorDisplay))
                    {
                        WorkGrid.Children.Add(ZoomFactorDisplay);
                    }
                    _PnZRemoverTimer.Stop();
                    _PnZRemoverTimer.Start();
                    break;
                case "Position":
                case "IsAddLayer":

                    // Both a moved playhead position and toggling add-layer mode need the 3D point
                    // overlay redrawn for the current time.
                    RefreshLayerAddPoints();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The new size is stored on the pan-and-zoom calculator before resizing, because
        /// ResizeMotionCanvas reads the calculator's ContentRect to place the canvas. Nothing
        /// happens unless the model, its PanZoomModel and a PanAndZoomCalculator are all present.
        /// </summary>
        private void MediaCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.DataContext is Motion3DTrackEditorModel)
            {
                if ((this.DataContext as Motion3DTrackEditorModel).PanZoomModel != null)
                {
                    if ((this.DataContext as Motion3DTrackEditorModel).PanZoomModel.PnZCal is PanAndZoomCalculator)
                    {
                        ((this.DataContext as Motion3DTrackEditorModel).PanZoomModel.PnZCal as PanAndZoomCalculator).CanvasSize = e.NewSize;
                        ResizeMotionCanvas();
                        RefreshLayerAddPoints();
                    }
                }
            }
        }

        /// <summary>
        /// Places motionCanvasGrid at the content rectangle's top-left, gives it the inlay grid's
        /// size, and fits the largest canvas of the sample's aspect ratio inside it. The ratio is
        /// 16:9 by default, 4:3 or 2:1 when the sample matches them, and 16:9 for any other ratio.
        /// Example: on an 800x600 grid, 16:9 gives scales of 50 and 66.7, so the canvas is 800x450.
        /// A 1440x1080 sample matches 4:3, and both scales are 200, giving 800x600.
        /// </summary>
        private void ResizeMotionCanvas()
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            if (model == null)
            {
                return;
            }
            Point topleft = (model.PanZoomModel.PnZCal as PanAndZoomCalculator).ContentRect.TopLeft;

            // Forces a layout pass so ActualWidth and ActualHeight reflect the current size and
            // not the previous one.
            InlayGrid.UpdateLayout();
            motionCanvasGrid.Width = InlayGrid.ActualWidth;
            motionCanvasGrid.Height = InlayGrid.ActualHeight;
            Canvas.SetLeft(motionCanvasGrid, topleft.X);
            Canvas.SetTop(motionCanvasGrid, topleft.Y);
            double mw = 16;
            double mh = 9;
            double mWidth = 16;
            double mHeight = 9;
            // Without a sample size, the 16:9 default stays in effect.
            List<int> szie = model.GetSampleSize();
            if (szie != null)
            {
                mWidth = szie[0];
                mHeight = szie[1];
            }
            if (Math.Abs((mWidth/mHeight) - 4.0/3.0) < _roundingError)
            {
                mw = 4;
                mh = 3;
            }
            else if(Math.Abs((mWidth/mHeight) - 2) < _roundingError)
            {
                mw = 2;
                mh = 1;
            }
            double scaleWidth = (motionCanvasGrid.Width / mw);
            double scaleHeight = (motionCanvasGrid.Height / mh);
            double scale = Math.Min(scaleWidth, scaleHeight);
            motionCanvas.Width = mw * scale;
            motionCanvas.Height = mh * scale;

            (this.DataContext as Motion3DTrackEditorModel).motionCanvasSize = new Size(motionCanvas.Width, motionCanvas.Height);
            ResetMotionSelector();
        }

        /// <summary>
        /// Clears the canvas unless it holds the 3D point overlay. For the rectangle tool it just
        /// selects that tool. For anything else it needs MotionPath, stored as fractions of the
        /// canvas, and draws it as a selected polygon in pixels. Example: (0.5, 0.25) on an 800x450
        /// canvas becomes (400, 112.5). With no path it returns after clearing.
        /// </summary>
        private void ResetMotionSelector()
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            if (!(motionCanvas.GraphicsObject is GraphicsMotion3DTrackPoint))
            {
                motionCanvas.Clear();
            }
            switch (model.MotionSelector)
            {
                case ToolType.Rectangle:
                    motionCanvas.Tool = model.MotionSelector;
                    break;
                case ToolType.Polygon:
                default:
                    if (model.MotionPath == null)
                    {
                        return;
                    }
                    motionCanvas.Tool = ToolType.Pointer;
                    List<Point> pts = new List<Point>();
                    foreach (Point p in model.MotionPath)
                    {
                        pts.Add(new Point(p.X * motionCanvas.Width, p.Y * motionCanvas.Height));
                    }
                    motionCanvas.GraphicsObject = new GraphicsPolygon(motionCanvas.LineWidth, motionCanvas.ObjectColor, motionCanvas.ActualScale, pts, -1);
                    motionCanvas.GraphicsObject.IsSelected = true;
                    motionCanvas.GraphicsObject.RefreshDrawing();
                    break;

            }
        }


        /// <summary>
        /// Moves delta pixels from the inlay column to the browser column, or the reverse for a
        /// negative delta, and stores both columns as star fractions of their combined width.
        /// Example: 300 and 700 with delta 50 give 350 and 650, stored as 0.35* and 0.65*. If
        /// either column would drop below its MinWidth, nothing changes and false is returned.
        /// </summary>
        private bool ArrangeWorkGrid(double delta)
        {
            double browser = BrowserColumn.ActualWidth;
            double inlay = InlayColumn.ActualWidth;
            double totalWidth = browser + inlay;
            if ((browser + delta >= BrowserColumn.MinWidth)
                && (inlay - delta >= InlayColumn.MinWidth))
            {
                browser = browser + delta;
                inlay = inlay - delta;

                BrowserColumn.Width = new GridLength(browser / totalWidth, GridUnitType.Star);
                InlayColumn.Width = new GridLength(inlay / totalWidth, GridUnitType.Star);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same proportional rule as ArrangeWorkGrid, applied to the transport and progress bar
        /// columns.
        /// </summary>
        private bool ArrangeTransport(double delta)
        {
            double transport = TransportColumn.ActualWidth;
            double progress = ProgressBarColumn.ActualWidth;
            double totalWidth = transport + progress;
            if ((transport + delta >= TransportColumn.MinWidth)
                && (progress - delta >= ProgressBarColumn.MinWidth))
            {
                transport = transport + delta;
                progress = progress - delta;

                TransportColumn.Width = new GridLength(transport / totalWidth, GridUnitType.Star);
                ProgressBarColumn.Width = new GridLength(progress / totalWidth, GridUnitType.Star);
                return true;
            }
            return false;
        }

        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only if the browser is at its minimum size do we resize the other.
            if (MainGrid.Width < WorkGrid.Width)
            {
                WorkGrid.Width = MainGrid.Width;
            }
            // A positive delta equal to the shortfall restores the browser to its minimum, taking
            // the space from the inlay column when that column's own minimum allows it.
            double browserWidth = BrowserColumn.ActualWidth;
            if (browserWidth > BrowserColumn.MinWidth)
            {
                return;
            }
            ArrangeWorkGrid(BrowserColumn.MinWidth - browserWidth);
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ArrangeWorkGrid(e.HorizontalChange);
        }

        private void Thumb_Transport_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ArrangeTransport(e.HorizontalChange);
        }

        /// <summary>
        /// Walks up from the clicked element to the nearest focusable ancestor and gives it
        /// keyboard focus. When none is found, null is passed.
        /// </summary>
        void OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            UIElement root = sender as UIElement;
            UIElement element = e.OriginalSource as UIElement;
            while (element != null && !element.Focusable)
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
            Keyboard.Focus(element);
        }
        private void Add3DLayer_Click(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = this.DataContext as Motion3DTrackEditorModel;
            // Entering add-layer mode raises IsAddLayer, which the model change handler turns into
            // a redraw of the 3D point overlay.
            model.IsAddLayer = true;
        }

        private void Analyze_Click(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = this.DataContext as Motion3DTrackEditorModel;
            model.Add3DMotionTrackPoint();
        }

        private void MotionControl_Click(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = this.DataContext as Motion3DTrackEditorModel;
            // The button's CommandParameter must hold a MotionParseMode, because the cast is
            // unchecked.
            model.MotionTrackObjectAnalysis((MotionParseMode)(sender as StateButton).CommandParameter);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = this.DataContext as Motion3DTrackEditorModel;
            model.IsClosed = true;
        }

        /// <summary>
        /// After confirmation in a modal dialog centred on the main window, the model is switched
        /// into in/out analysis mode with a pending fresh analysis, and the path timeline is
        /// emptied. The refresh that follows takes the 3D point overlay off the canvas: either
        /// add-layer mode is off, or IsNeedAnalyze is now true.
        /// </summary>
        private void On3DMotionTrack_Click(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = this.DataContext as Motion3DTrackEditorModel;
            ReAnalyzeDialog reAnalyzeDialog = new ReAnalyzeDialog();
            Window mainWindow = Application.Current.MainWindow;
            reAnalyzeDialog.Owner = mainWindow;
            reAnalyzeDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            bool? reanalyzeResult = reAnalyzeDialog.ShowDialog();
            if (reanalyzeResult == true)
            {
                model.IsAnalyzeInOutMode = true;
                model.IsNeedAnalyze = true;
                model.IsNeedReAnalyze = false;
                MotionPathList.Children.Clear();
                RefreshLayerAddPoints();
            }
        }

        private void OnDeleteEffectRequire(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            DropZoneControl dropControl = e.OriginalSource as DropZoneControl;
            if (model != null && dropControl != null)
            {
                if ((dropControl as FrameworkElement).DataContext is InputValueproperty)
                {
                    InputValueproperty pro = (dropControl as FrameworkElement).DataContext as InputValueproperty;
                    // The preview call runs before the deletion itself, and both use the ID from
                    // the drop zone's InputValueproperty context.
                    model.PreviewDeleteEffect(pro.ID);
                    model.DeleteEffectByIdentify(pro.ID);
                }
            }
        }

        /// <summary>
        /// Handles the routed rename from any EffectNameControl below this control. It forwards the
        /// edited text together with the ObjectID of the FxStackEffectItem bound to that control.
        /// </summary>
        private void OnEffectNameChanged(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            EffectNameControl control = e.OriginalSource as EffectNameControl;
            if (model != null && control != null)
            {
                if ((control as FrameworkElement).DataContext is FxStackEffectItem)
                {
                    FxStackEffectItem item = (control as FrameworkElement).DataContext as FxStackEffectItem;
                    model.OnEffectNameChanged(item.ObjectID, control.EditText);
                }
            }
        }

        private void OnDeleteMotionPath(object sender, RoutedEventArgs e)
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            MotionPathControl control = e.OriginalSource as MotionPathControl;
            if (model == null || control == null)
            {
                return;
            }
            double begin = 0;
            double end = 0;
            // The control reports the begin and end of the region to delete. When it reports none,
            // the model is left untouched.
            if (!control.GetDeleteArea(ref begin, ref end))
                return;
            model.DeleteMotionPath(begin, end);
        }

        /// <summary>
        /// Outside add-layer mode, only a 3D point overlay is removed, and other drawings stay. In
        /// add-layer mode, missing 2D points, 3D points or track matrix, or a pending analysis,
        /// clear the canvas object. Otherwise a selected GraphicsMotion3DTrackPoint is built from
        /// the current time's data.
        /// </summary>
        private void RefreshLayerAddPoints()
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            if (!model.IsAddLayer)
            {
                if (motionCanvas.GraphicsObject is GraphicsMotion3DTrackPoint)
                    motionCanvas.GraphicsObject = null;
                return;
            }
            List<Motion2DTrackPoint> p2dpts = model.GetCurTime3DPoints();
            List<Motion3DTrackPoint> p3dpts = model.GetCurTimeOf3DPoints();
            float[] trackmat = model.GetCurTimeTrackMat();

            if (p2dpts == null || p3dpts == null|| trackmat == null || model.IsNeedAnalyze)
            {
                motionCanvas.GraphicsObject = null;
                return;
            }
            List<Point> motionCanvaspts = new List<Point>();
            List<Point> filepts = new List<Point>();
            List<Motion3DTrackPoint> filemotionCanvaspts = new List<Motion3DTrackPoint>();
            //original size
            int OsampleWidth = 0;
            int OsampleHeight = 0;
            // Without a sample size the method returns and leaves the current canvas object as it
            // was.
            List<int> szie = model.GetSampleSize();
            if (szie != null)
            {
                OsampleWidth = szie[0];
                OsampleHeight = szie[1];
            }
            else
            {
                return;
            }
            // Each 2D point is kept twice: as stored, and multiplied by the canvas's actual size.
            // For example, (0.25, 0.5) on an 800x450 canvas becomes (200, 225).
            foreach (Motion2DTrackPoint pt in p2dpts)
            {
                filepts.Add(new Point(pt.X, pt.Y));
                motionCanvaspts.Add(new Point(pt.X * motionCanvas.ActualWidth, pt.Y * motionCanvas.ActualHeight));
            }
            // The 3D points are copied into new objects, so the overlay does not hold the model's
            // instances.
            foreach (Motion3DTrackPoint pt in p3dpts)
            {
                Motion3DTrackPoint point = new Motion3DTrackPoint();
                point.X = pt.X;
                point.Y = pt.Y;
                point.Z = pt.Z;
                filemotionCanvaspts.Add(point);
            }
            GraphicsMotion3DTrackPoint graphicsObject = new GraphicsMotion3DTrackPoint(filepts, 
                motionCanvaspts, filemotionCanvaspts, trackmat, OsampleWidth, OsampleHeight);
            motionCanvas.GraphicsObject = graphicsObject;
            motionCanvas.GraphicsObject.IsSelected = true;
            motionCanvas.GraphicsObject.RefreshDrawing();

        }

        /// <summary>
        /// Passes the two values to the model's SetAnalyzeInOut unchanged.
        /// </summary>
        private void AnalyzeInOut_SetAnalyzeInOut(double arg1, double arg2)
        {
            Motion3DTrackEditorModel model = DataContext as Motion3DTrackEditorModel;
            model.SetAnalyzeInOut(arg1, arg2);

        }

        #endregion
    }
}
