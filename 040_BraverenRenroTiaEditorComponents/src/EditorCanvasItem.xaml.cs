/*
 * Hosts a movable, resizable and collapsible panel inside an EditorCanvasControl, positioned on
 * that control's floating canvas through the Canvas Left/Right/Top/Bottom attached properties.
 * Pressing the header records the current position and mouse point. Later mouse moves turn the
 * mouse offset into new canvas offsets, keep the panel anchored to its nearer horizontal edge, and
 * ask the host to dock it. Resize thumbs change ContentWidth/ContentHeight, which
 * UpdateContentSizeBinding turns into bindings or size caps on the content wrapper. A position
 * captured once is kept as the default that SetDefaultPosition restores, and visibility changes
 * raise the OnActivated/OnClosed events.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for EditorCanvasItem.xaml
    /// </summary>
    [ContentProperty("ExternalContent")]
    [Localizability(LocalizationCategory.Text, Readability = Readability.Readable,
        Modifiability = Modifiability.Modifiable)]
    public partial class EditorCanvasItem : EditorCanvasItemBase, INestedWindowItem
    {
        /// <summary>
        /// Localized text read once when the type initializes. These two fields must stay above the
        /// dependency properties that use them as defaults, because static initializers run in
        /// textual order and a later field would still be null there.
        /// </summary>
        private static readonly string Maximize =
            StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Util.EditorCanvasItem.Maximize");

        private static readonly string Minimize =
            StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Util.EditorCanvasItem.Minimize");

        /// <summary>
        /// Enabling this will cause the Mode Button to be fully activated.
        /// </summary>
        public static readonly DependencyProperty CanChangeModeProperty =
            DependencyProperty.Register("CanChangeMode", typeof(bool), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty CanCloseProperty =
            DependencyProperty.Register("CanClose", typeof(bool), typeof(EditorCanvasItem), new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanCollapseProperty =
            DependencyProperty.Register("CanCollapse", typeof(bool), typeof (EditorCanvasItem),
                                        new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanDockProperty =
            DependencyProperty.Register("CanDock", typeof(bool), typeof(EditorCanvasItem), new UIPropertyMetadata(true));

        public static readonly DependencyProperty CanResizeProperty =
            DependencyProperty.Register("CanResize", typeof(bool), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty NewCanResizeProperty =
            DependencyProperty.Register("NewCanResize", typeof(bool), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(false));
        
        public static readonly DependencyProperty UseAllAvailableHeightProperty =
            DependencyProperty.Register("UseAllAvailableHeight", typeof(bool), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty CloseToolTipTextProperty =
            DependencyProperty.Register("CloseToolTipText", typeof (string), typeof (EditorCanvasItem),
                                        new UIPropertyMetadata(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.Util.EditorCanvasItem.Close")));

        public static readonly DependencyProperty MinimizeToolTipTextProperty =
            DependencyProperty.Register("MinimizeToolTipText", typeof (string), typeof (EditorCanvasItem),
                                        new UIPropertyMetadata(Minimize, OnMinimizeToolTipTextChanged));

        public static readonly DependencyProperty MaximizeToolTipTextProperty =
            DependencyProperty.Register("MaximizeToolTipText", typeof (string), typeof (EditorCanvasItem),
                                        new UIPropertyMetadata(Maximize, OnMaximizeToolTipTextChanged));

        /// <summary>
        /// Holds the text currently offered by the collapse button. It starts as the minimize text
        /// because the content starts expanded, and UpdateCollapseButtonToolTipText recomputes it.
        /// </summary>
        private static readonly DependencyProperty CollapseButtonToolTipTextProperty =
            DependencyProperty.Register("CollapseButtonToolTipText", typeof (string),
                                        typeof (EditorCanvasItem), new UIPropertyMetadata(Minimize));

        /// <summary>
        /// The panel's left/top offset in floating-canvas coordinates when a drag starts, whichever
        /// edges actually anchor it. StoreWindowPos fills it.
        /// </summary>
        private Point _initialWindowPosition;
        /// <summary>
        /// Mouse position relative to the floating canvas when the drag started or when the anchor
        /// edge last switched.
        /// </summary>
        private Point _dragStartPos;
        /// <summary>
        /// Offsets captured at most once by SaveDefaultPosition. They stay null until both the
        /// horizontal and the vertical offset are real numbers.
        /// </summary>
        private Point? _defaultPosition;
        /// <summary>
        /// Set when Canvas.Left is unset, so _defaultPosition.X is a Right offset and later
        /// restores write Canvas.Right.
        /// </summary>
        private bool _isRight;
        /// <summary>
        /// Set when Canvas.Bottom is unset, so _defaultPosition.Y is a Top offset.
        /// </summary>
        private bool _isTop;
        /// <summary>
        /// True after RestoreDefaultPosition has run and until the next drag ends. While true,
        /// further restores do nothing.
        /// </summary>
        private bool _isDefaultPosition;

        /// <summary>
        /// Names the edge or corner the active resize thumb drags. Thumb_DragStarted picks it from
        /// the thumb's name, and Thumb_DragDelta uses it to pick the sign of each size change.
        /// </summary>
        private enum ResizeType
        {
            Top,
            Right,
            Bottom,
            Left,
            RightBottom,
            RightTop,
            LeftTop,
            LeftBottom
        };

        /// <summary>
        /// Mouse position relative to Parent at the previous resize step. It is replaced after
        /// every delta, so each step applies only the movement since the last one.
        /// </summary>
        private Point _startPoint = new Point();

        private ResizeType _resizeType;

        /// <summary>
        /// True between a thumb's drag start and its completion, or until a delta finds the left
        /// button already released.
        /// </summary>
        private bool _isMove;

        public EditorCanvasItem()
        {
            // InitializeComponent must run first because UpdateContentSizeBinding and the event
            // hookups use named parts that exist only after it.
            InitializeComponent();
            // Applies the initial size caps. ContentWidth and ContentHeight are 0 here, so the
            // content sizes itself.
            UpdateContentSizeBinding();
            Loaded += EditorCanvasItemLoaded;
            Part_CollapseButton.Click += CollapseButtonClick;
            Part_CloseButton.Click += CloseButtonClick;
            // Only a press on the header wrapper starts a drag.
            Part_HeaderWrapper.MouseDown += MainPanelMouseDown;
        }

        private void EditorCanvasItemLoaded(object sender, RoutedEventArgs e)
        {
            // Loading is the first chance to read the Canvas offsets given in markup. If they are
            // incomplete, the first header press tries again.
            SaveDefaultPosition();
        }

        /// <summary>
        /// Stores the default position only once. A NaN Canvas.Left means the panel is anchored on
        /// the right, and a NaN Canvas.Bottom means it is anchored on the top. For example, Left
        /// unset, Right=20, Bottom unset and Top=30 gives _isRight and _isTop true and stores (20,
        /// 30). If either chosen offset is NaN, nothing is stored and a later call can retry.
        /// </summary>
        private void SaveDefaultPosition()
        {
            if (_defaultPosition.HasValue)
            {
                return;
            }
            _isRight = double.IsNaN((double)GetValue(Canvas.LeftProperty));
            _isTop = double.IsNaN((double)GetValue(Canvas.BottomProperty));
            var dp = new Point((double) GetValue(_isRight ? Canvas.RightProperty : Canvas.LeftProperty),
                               (double) GetValue(_isTop ? Canvas.TopProperty : Canvas.BottomProperty));
            if (!double.IsNaN(dp.X) && !double.IsNaN(dp.Y))
            {
                _defaultPosition = dp;
            }
        }

        private Border ContentWrapper
        {
            get { return Part_ContentWrapper; }
        }

        public bool CanChangeMode
        {
            get { return (bool) GetValue(CanChangeModeProperty); }
            set { SetValue(CanChangeModeProperty, value); }
        }

        public bool CanClose
        {
            get { return (bool) GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        public bool CanCollapse
        {
            get { return (bool) GetValue(CanCollapseProperty); }
            set { SetValue(CanCollapseProperty, value); }
        }

        public bool CanDock
        {
            get { return (bool) GetValue(CanDockProperty); }
            set { SetValue(CanDockProperty, value); }
        }

        public bool CanResize
        {
            get { return (bool) GetValue(CanResizeProperty); }
            set { SetValue(CanResizeProperty, value); }
        }

        public bool NewCanResize
        {
            get { return (bool)GetValue(NewCanResizeProperty); }
            set { SetValue(NewCanResizeProperty, value); }
        }
        
        public bool UseAllAvailableHeight
        {
            get { return (bool)GetValue(UseAllAvailableHeightProperty); }
            set { SetValue(UseAllAvailableHeightProperty, value); }
        }

        public string CloseToolTipText
        {
            get { return (string) GetValue(CloseToolTipTextProperty); }
            set { SetValue(CloseToolTipTextProperty, value); }
        }

        public string MinimizeToolTipText
        {
            get { return (string) GetValue(MinimizeToolTipTextProperty); }
            set { SetValue(MinimizeToolTipTextProperty, value); }
        }

        public string MaximizeToolTipText
        {
            get { return (string) GetValue(MaximizeToolTipTextProperty); }
            set { SetValue(MaximizeToolTipTextProperty, value); }
        }

        private string CollapseButtonToolTipText
        {
            get { return (string) GetValue(CollapseButtonToolTipTextProperty); }
            set { SetValue(CollapseButtonToolTipTextProperty, value); }
        }

        private static void OnMinimizeToolTipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditorCanvasItem)d).UpdateCollapseButtonToolTipText();
        }

        private static void OnMaximizeToolTipTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditorCanvasItem)d).UpdateCollapseButtonToolTipText();
        }

        /// <summary>
        /// A NaN Height on the content outline means the content is expanded at its natural height,
        /// so the button offers to minimize. Any set Height, which is 0 after a collapse, makes it
        /// offer to maximize. Changing either tooltip text re-runs this so the shown text follows
        /// the current state.
        /// </summary>
        private void UpdateCollapseButtonToolTipText()
        {
            if (double.IsNaN(Part_ContentHolderOutline.Height))
            {
                CollapseButtonToolTipText = MinimizeToolTipText;
            }
            else
            {
                CollapseButtonToolTipText = MaximizeToolTipText;
            }
        }

        public UIElement HeaderExtraControl
        {
            get { return (UIElement) GetValue(HeaderExtraControlProperty); }
            set { SetValue(HeaderExtraControlProperty, value); }
        }

        public static readonly DependencyProperty HeaderExtraControlProperty =
            DependencyProperty.Register("HeaderExtraControl", typeof(UIElement), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(null));

        // Using a DependencyProperty as the backing store for the widths and height of the main content.  This enables animation, styling, binding, etc...
        public double ContentWidth
        {
            get { return (double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        public static readonly DependencyProperty ContentWidthProperty =
            DependencyProperty.Register("ContentWidth", typeof(double), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(0d, OnContentDesiredSizeChanged));

        // Using a DependencyProperty as the backing store for ContentHeight.  This enables animation, styling, binding, etc...
        public double ContentHeight
        {
            get { return (double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }

        public static readonly DependencyProperty ContentHeightProperty =
            DependencyProperty.Register("ContentHeight", typeof(double), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(0d, OnContentDesiredSizeChanged));

        /// <summary>
        /// The visibility of the vertical scroll bar on the inner scroll viewer.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(ScrollBarVisibility.Auto));
        
        /// <summary>
        /// A ContentWidth or ContentHeight of 0 means the content sizes itself. The explicit size
        /// is cleared, which also removes an earlier binding, and only the override cap is applied.
        /// A non-zero value binds the wrapper's size to the value on the element named MainPanel.
        /// The binding is created only when none exists yet, so repeated calls during a resize do
        /// not stack bindings.
        /// </summary>
        public void UpdateContentSizeBinding()
        {
            if (ContentWidth == 0)
            {
                ContentWrapper.ClearValue(WidthProperty);
                
                // An infinite override, including negative infinity, becomes positive infinity,
                // meaning no width cap.
                if (double.IsInfinity(OverrideMaxWidth))
                {
                    ContentWrapper.MaxWidth = double.PositiveInfinity;
                }
                else
                {
                    ContentWrapper.MaxWidth = OverrideMaxWidth;
                }
            }
            else if (ContentWrapper.GetBindingExpression(WidthProperty) == null)
            {
                var widthBinding = new Binding
                {
                    Path = new PropertyPath("ContentWidth"),
                    ElementName = "MainPanel",
                    Mode = BindingMode.OneWay
                };
                ContentWrapper.SetBinding(WidthProperty, widthBinding);
            }
            
            if (ContentHeight == 0)
            {
                ContentWrapper.ClearValue(HeightProperty);
                if (double.IsInfinity(OverrideMaxHeight))
                {
                    Part_ContentHolderOutline.MaxHeight = double.PositiveInfinity;
                }
                else
                {
                    // The height cap goes on the content outline and excludes the header and
                    // borders. For example, OverrideMaxHeight 400 with a header MaxHeight of 30
                    // gives 400 - 42 = 358. Math.Max keeps small overrides from producing a
                    // negative cap. If the header's MaxHeight is unbounded, the subtraction gives
                    // negative infinity and the cap becomes 0.
                    Part_ContentHolderOutline.MaxHeight = Math.Max(0, OverrideMaxHeight - (Part_HeaderWrapper.MaxHeight + 12));   // 12 is the offset for the total border size
                }
            }
            else if (ContentWrapper.GetBindingExpression(HeightProperty) == null)
            {
                var heightBinding = new Binding
                {
                    Path = new PropertyPath("ContentHeight"),
                    ElementName = "MainPanel",
                    Mode = BindingMode.OneWay
                };
                ContentWrapper.SetBinding(HeightProperty, heightBinding);
            }
        }
        
        // This is used to force the UI to be recalculated
        private static void OnContentDesiredSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs for both ContentWidth and ContentHeight. Re-measuring and re-checking the
            // bindings lets a change between 0 and a non-zero size switch the wrapper between
            // natural and bound sizing.
            var ecu = d as EditorCanvasItem;
            ecu.InvalidateMeasure();
            ecu.UpdateContentSizeBinding();
        }

        // Using a DependencyProperty as the backing store for ContentMinWidth.  This enables animation, styling, binding, etc...
        public double ContentMinWidth
        {
            get { return (double)GetValue(ContentMinWidthProperty); }
            set { SetValue(ContentMinWidthProperty, value); }
        }

        public static readonly DependencyProperty ContentMinWidthProperty =
            DependencyProperty.Register("ContentMinWidth", typeof(double), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(10d));

        // Using a DependencyProperty as the backing store for ContentMaxWidth.  This enables animation, styling, binding, etc...
        public double ContentMaxWidth
        {
            get { return (double)GetValue(ContentMaxWidthProperty); }
            set { SetValue(ContentMaxWidthProperty, value); }
        }

        public static readonly DependencyProperty ContentMaxWidthProperty =
            DependencyProperty.Register("ContentMaxWidth", typeof(double), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(10d));

        // Using a DependencyProperty as the backing store for ContentMinHeight.  This enables animation, styling, binding, etc...
        public double ContentMinHeight
        {
            get { return (double)GetValue(ContentMinHeightProperty); }
            set { SetValue(ContentMinHeightProperty, value); }
        }

        public static readonly DependencyProperty ContentMinHeightProperty =
            DependencyProperty.Register("ContentMinHeight", typeof(double), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(10d));

        // Using a DependencyProperty as the backing store for the OverrideMaxWidth and OverrideHeight.  This enables animation, styling, binding, etc...
        public double OverrideMaxWidth
        {
            get { return (double)GetValue(OverrideMaxWidthProperty); }
            set { SetValue(OverrideMaxWidthProperty, value); }
        }

        /// <summary>
        /// Positive infinity, the default, means no cap. A change both invalidates measure and
        /// re-applies the caps through UpdateContentSizeBinding.
        /// </summary>
        public static readonly DependencyProperty OverrideMaxWidthProperty =
            DependencyProperty.Register("OverrideMaxWidth", typeof(double), typeof(EditorCanvasItem),
                                        new FrameworkPropertyMetadata(double.PositiveInfinity,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                      OnOverrideMaxSizeChanged));

        public double OverrideMaxHeight
        {
            get { return (double)GetValue(OverrideMaxHeightProperty); }
            set { SetValue(OverrideMaxHeightProperty, value); }
        }

        public static readonly DependencyProperty OverrideMaxHeightProperty =
            DependencyProperty.Register("OverrideMaxHeight", typeof(double), typeof(EditorCanvasItem),
                                        new FrameworkPropertyMetadata(double.PositiveInfinity,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure,
                                                                      OnOverrideMaxSizeChanged));

        private static void OnOverrideMaxSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Re-applies the caps. A new override only takes effect on the matching axis while its
            // ContentWidth or ContentHeight is 0.
            var ecu = d as EditorCanvasItem;
            ecu.UpdateContentSizeBinding();
        }

        public bool IsDragBehaviorDisabled
        {
            get { return (bool)GetValue(IsDragBehaviorDisabledProperty); }
            set { SetValue(IsDragBehaviorDisabledProperty, value); }
        }

        public static readonly DependencyProperty IsDragBehaviorDisabledProperty =
            DependencyProperty.Register("IsDragBehaviorDisabled", typeof(bool), typeof(EditorCanvasItem), new PropertyMetadata(false));

        public bool SetDefaultPosition
        {
            get { return (bool) GetValue(SetDefaultPositionProperty); }
            set { SetValue(SetDefaultPositionProperty, value); }
        }

        /// <summary>
        /// The restore runs from a coerce callback rather than a change callback. Coercion runs on
        /// every SetValue, so setting true again still calls RestoreDefaultPosition even if the
        /// stored value is already true. The value itself is passed through unchanged.
        /// </summary>
        public static readonly DependencyProperty SetDefaultPositionProperty =
            DependencyProperty.Register("SetDefaultPosition", typeof(bool), typeof(EditorCanvasItem),
                                        new FrameworkPropertyMetadata(false, null, CoerceSetDefaultPostionCall));

        /// <summary>
        /// When true, a restore undocks the panel first and places it at horizontal offset 0
        /// instead of the saved X.
        /// </summary>
        public bool ForceDockItemsOnDefaultPostionSets
        {
            get { return (bool) GetValue(ForceDockItemsOnDefaultPostionSetsProperty); }
            set { SetValue(ForceDockItemsOnDefaultPostionSetsProperty, value); }
        }

        public static readonly DependencyProperty ForceDockItemsOnDefaultPostionSetsProperty =
            DependencyProperty.Register("ForceDockItemsOnDefaultPostionSets", typeof(bool), typeof(EditorCanvasItem),
                                        new PropertyMetadata(false));

        private static object CoerceSetDefaultPostionCall(DependencyObject d, object value)
        {
            var e = d as EditorCanvasItem;
            // Setting false does nothing. Only true triggers a restore, which has its own guards
            // against repeats.
            if (e != null && ((bool)value))
            {
                e.RestoreDefaultPosition();
            }
            return value;
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(EditorCanvasItem),
                                        new UIPropertyMetadata(OnHeaderContentChanged));

        /// <summary>
        /// A string header is shown in the default text block. A UIElement header replaces the
        /// header holder's child. Any other value, including null, matches neither branch, so the
        /// previously shown header stays visible.
        /// </summary>
        private static void OnHeaderContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var i = d as EditorCanvasItem;
            var headerContent = e.NewValue as string;
            if (e.NewValue is string)
            {
                i.Part_DefaultHeaderText.Text = headerContent;
                i.Part_DefaultHeader.Visibility = Visibility.Visible;
                i.Part_HeaderHolder.Visibility = Visibility.Collapsed;
            }
            else if (e.NewValue is UIElement)
            {
                i.Part_HeaderHolder.Child = e.NewValue as UIElement;
                i.Part_DefaultHeader.Visibility = Visibility.Collapsed;
                i.Part_HeaderHolder.Visibility = Visibility.Visible;
            }
        }

        public bool IsHeaderVisible
        {
            get { return (bool) GetValue(IsHeaderVisibleProperty); }
            set { SetValue(IsHeaderVisibleProperty, value); }
        }

        public static readonly DependencyProperty IsHeaderVisibleProperty =
            DependencyProperty.Register("IsHeaderVisible", typeof(bool), typeof(EditorCanvasItem), new PropertyMetadata(true));

        public bool IsActivated
        {
            // Being activated here is simply being visible. Close() collapses the panel, so a
            // closed panel reports false.
            get { return (Visibility == Visibility.Visible); }
        }

        public UIElement ExternalContent
        {
            get { return (UIElement)GetValue(ExternalContentProperty); }
            set { SetValue(ExternalContentProperty, value); }
        }

        public static readonly DependencyProperty ExternalContentProperty =
            DependencyProperty.Register("ExternalContent", typeof(UIElement), typeof(EditorCanvasItem));

        /// <summary>
        /// Converts the panel's current placement into left/top offsets on the floating canvas in
        /// _initialWindowPosition. A right anchor is converted using the sizes: a canvas width of
        /// 800, a panel width of 200 and Right=50 give x=550. The panel must sit inside an
        /// EditorCanvasControl, because the host lookup returns null otherwise.
        /// </summary>
        private void StoreWindowPos()
        {
            EditorCanvasControl c = GetEditorCanvasControl();
            FloatingItemsCanvasControl parent = c.FloatingItemsCanvas;
            var leftIsNan = false;
            var topIsNan = false;
            var x = (double)GetValue(Canvas.LeftProperty);
            if (double.IsNaN(x))
            {
                var r = (double)GetValue(Canvas.RightProperty);
                if (!double.IsNaN(r))
                {
                    x = parent.ActualWidth - ActualWidth - r;
                }
                else
                {
                    leftIsNan = true;
                }
            }
            var y = (double)GetValue(Canvas.TopProperty);
            if (double.IsNaN(y))
            {
                var b = (double)GetValue(Canvas.BottomProperty);
                if (!double.IsNaN(b))
                {
                    y = parent.ActualHeight - ActualHeight - b;
                }
                else
                {
                    topIsNan = true;
                }
            }
            // With no offset on an axis, the panel's rendered position is measured instead and
            // anchored to the nearer edge. For example, a rendered X of 100 on an 800-wide canvas
            // with a 200-wide panel leaves 500 on the right, so Canvas.Left becomes 100.
            if (leftIsNan || topIsNan)
            {
                Point realPosition = TranslatePoint(new Point(0, 0), parent);
                Point realEndPoint = TranslatePoint(new Point(ActualWidth, ActualHeight), parent);
                if (leftIsNan)
                {
                    double r = parent.ActualWidth - realEndPoint.X;
                    if (realPosition.X < r)
                    {
                        SetValue(Canvas.LeftProperty, realPosition.X);
                    }
                    else
                    {
                        SetValue(Canvas.RightProperty, r);
                    }
                    x = realPosition.X;
                }
                if (topIsNan)
                {
                    double b = parent.ActualHeight - realEndPoint.Y;
                    if (realPosition.Y < b)
                    {
                        SetValue(Canvas.TopProperty, realPosition.Y);
                    }
                    else
                    {
                        SetValue(Canvas.BottomProperty, b);
                    }
                    y = realPosition.Y;
                }
            }
            _initialWindowPosition = new Point(x, y);
        }
        
        private void MainPanelMouseDown(object sender, MouseButtonEventArgs e)
        {
            // StoreWindowPos runs first so that a panel without offsets gets real anchors.
            // SaveDefaultPosition can then capture a default if loading could not.
            StoreWindowPos();
            SaveDefaultPosition();
            _dragStartPos = e.GetPosition(GetEditorCanvasControl().FloatingItemsCanvas);
            if (!IsDragBehaviorDisabled)
            {
                // IsDragging takes the capture result, so a failed capture means mouse moves are
                // ignored.
                IsDragging = CaptureMouse();
            }
        }

        public void RestoreDefaultPosition()
        {
            var eccp = GetEditorCanvasControl();
            // Returns early when no default was captured, when the panel is already at its
            // default, or when no host control is found.
            if (!_defaultPosition.HasValue || _isDefaultPosition || eccp == null)
            {
                return;    
            }
            double x = ForceDockItemsOnDefaultPostionSets ? 0 : _defaultPosition.Value.X;
            // The panel is undocked first so that it is back on the floating canvas before its
            // canvas offsets are written.
            if (ForceDockItemsOnDefaultPostionSets || !CanDock)
            {
                eccp.UnDockItem(this);
            }
            // Clears all four offsets so that only the saved anchor pair remains and no stale
            // opposite-edge offset competes with it.
            CleanupCanvasProperties();
            SetValue(_isRight ? Canvas.RightProperty : Canvas.LeftProperty, x);
            SetValue(_isTop ? Canvas.TopProperty : Canvas.BottomProperty, _defaultPosition.Value.Y);
            if (CanDock)
            {
              // The panel is offered for docking on its anchored side, left unless it is
              // right-anchored, and is flagged as near that edge when its offset is under the
              // host's docking proximity.
              eccp.DockItem(this, x < EditorCanvasControl.dDockProximity, !_isRight);
              if (IsDocked)
              {
                  // If docking moved the panel off the floating canvas, the offsets written above
                  // are cleared again.
                  CleanupCanvasProperties();
              }
            }
            _isDefaultPosition = true;
        }

        /// <summary>
        /// Ends a drag. Clearing _isDefaultPosition lets a later SetDefaultPosition restore the
        /// saved position again, and a panel docked during the drag drops its canvas offsets.
        /// </summary>
        private void MainPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (IsDragging && !IsDragBehaviorDisabled)
            {
                ReleaseMouseCapture();
                IsDragging = false;
                _isDefaultPosition = false;
                if (IsDocked)
                {
                    CleanupCanvasProperties();
                }
            }
        }

        private void CleanupCanvasProperties()
        {
            ClearValue(Canvas.LeftProperty);
            ClearValue(Canvas.RightProperty);
            ClearValue(Canvas.TopProperty);
            ClearValue(Canvas.BottomProperty);    
        }
        
        /// <summary>
        /// Walks up the logical Parent chain to the nearest EditorCanvasControl and returns null if
        /// there is none. Each ancestor is cast to FrameworkElement, so a parent of another type
        /// throws.
        /// </summary>
        private EditorCanvasControl GetEditorCanvasControl()
        {
            EditorCanvasControl editorCanvasControl = null;
            for (DependencyObject element = Parent; element != null; element = ((FrameworkElement)element).Parent)
            {
                if (element is EditorCanvasControl)
                {
                    editorCanvasControl = element as EditorCanvasControl;
                    break;
                }
            }
            return editorCanvasControl;
        }

        /// <summary>
        /// Moves the panel while dragging. The new left/top is the stored start position plus the
        /// mouse offset, clamped to the canvas. For example, a start of (100, 50), a press at (400,
        /// 300) and the mouse now at (380, 320) give (80, 70). The result is then converted to
        /// right/bottom offsets when the panel is anchored on those edges.
        /// </summary>
        private void MainPanelMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsDragging)
            {
                return;
            }
            EditorCanvasControl eccp = GetEditorCanvasControl();
            FloatingItemsCanvasControl parent = eccp.FloatingItemsCanvas;
            Point pos = e.GetPosition(parent);
            var d = new Point(pos.X - _dragStartPos.X, pos.Y - _dragStartPos.Y);
            var x = _initialWindowPosition.X + d.X;
            var y = _initialWindowPosition.Y + d.Y;
            if (x < 0)
            {
                x = 0;
            }
            else if ((x + ActualWidth) > parent.ActualWidth)
            {
                x = parent.ActualWidth - ActualWidth;
            }
            if (y < 0)
            {
                y = 0;
            }
            else if ((y + ActualHeight) > parent.ActualHeight)
            {
                y = parent.ActualHeight - ActualHeight;
            }
            var useRight = double.IsNaN((double)GetValue(Canvas.LeftProperty));
            var useBottom = double.IsNaN((double)GetValue(Canvas.TopProperty));
            if (useRight)
            {
                x = parent.ActualWidth - ActualWidth - x;
            }
            if (useBottom)
            {
                y = parent.ActualHeight - ActualHeight - y;
            }
            // Anchors the panel horizontally to its nearer edge. With a canvas width of 800, a
            // panel width of 200 and a left offset of 500, the right offset is 100. Because 500 >
            // 100, Left is cleared and Right is set to 100. There is no such switch vertically.
            double right = parent.ActualWidth - ActualWidth - x;
            bool storePos = false;
            if (x > right)
            {
                x = right;
                ClearValue(useRight ? Canvas.RightProperty : Canvas.LeftProperty);
                useRight = !useRight;
                storePos = true;
            }
            SetValue(useRight ? Canvas.RightProperty : Canvas.LeftProperty, x);
            SetValue(useBottom ? Canvas.BottomProperty : Canvas.TopProperty, y);
            // Docking is re-evaluated on every move, using the same proximity and side rules as
            // RestoreDefaultPosition.
            if (CanDock)
            {
              eccp.DockItem(this, x < EditorCanvasControl.dDockProximity, !useRight);
            }
            // After an anchor switch, the start position and mouse point are re-taken, so the next
            // move's offset is measured against the new anchoring.
            if (storePos)
            {
                StoreWindowPos();
                _dragStartPos = e.GetPosition(parent);
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CollapseButtonClick(object sender, RoutedEventArgs e)
        {
            // NaN Height means expanded. Collapsing pins Height to 0 and hides the outline.
            // Expanding clears Height back to natural size and asks the host to re-layout the
            // docked panel, so a host must be present.
            if (double.IsNaN(Part_ContentHolderOutline.Height))
            {
                Part_ContentHolderOutline.Height = 0;
                Part_ContentHolderOutline.Visibility = Visibility.Collapsed;
            }
            else
            {
                Part_ContentHolderOutline.ClearValue(HeightProperty);
                Part_ContentHolderOutline.Visibility = Visibility.Visible;
                var eccp = GetEditorCanvasControl();
                eccp.RefreshDockedItem(this);
            }

            // Runs after the Height change because the tooltip choice reads that Height.
            UpdateCollapseButtonToolTipText();
        }

        public bool IsDocked
        {
            // True whenever the parent is not the floating canvas, including when there is no
            // parent at all.
            get { return !(Parent is FloatingItemsCanvasControl); }
        }

        public event NestedItemChangedDelegate OnActivated;
        public event NestedItemChangedDelegate OnClosed;

        public void Shutdown()
        {
            // Only the DataContext is released. The event handlers and the place in the visual
            // tree are left as they are.
            DataContext = null;
        }

        /// <summary>
        /// Becoming visible raises OnActivated, and becoming hidden raises OnClosed. Because
        /// Close() only collapses the panel, closing reaches subscribers through this handler. A
        /// docked panel also asks its host to re-layout.
        /// </summary>
        private void ItemIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                if (OnActivated != null)
                {
                    OnActivated(this);
                }
            }
            else if (OnClosed != null)
            {
                OnClosed(this);    
            }
            var eccp = GetEditorCanvasControl();
            if (IsDocked && eccp != null)
            {
               eccp.RefreshDockedItem(this);
            }
        }

        /// <summary>
        /// Any mouse press inside the panel, seen in the preview phase before child controls handle
        /// it, raises OnActivated.
        /// </summary>
        private void ItemPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (OnActivated != null)
            {
                OnActivated(this);   
            }
        }

        public void Close()
        {
            Visibility = Visibility.Collapsed;
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Thumb thumb = sender as Thumb;

            if (thumb == null)
            {
                return;
            }

            // An unrecognised thumb name leaves _resizeType as it was from the previous resize.
            switch (thumb.Name)
            {
                case "RightResize":
                    _resizeType = ResizeType.Right;
                    break;
                case "BottomResize":
                    _resizeType = ResizeType.Bottom;
                    break;
                case "LeftResize":
                    _resizeType = ResizeType.Left;
                    break;
                case "TopResize":
                    _resizeType = ResizeType.Top;
                    break;
                case "RightBottomResize":
                    _resizeType = ResizeType.RightBottom;
                    break;
                case "RightTopResize":
                    _resizeType = ResizeType.RightTop;
                    break;
                case "LeftTopResize":
                    _resizeType = ResizeType.LeftTop;
                    break;
                case "LeftBottomResize":
                    _resizeType = ResizeType.LeftBottom;
                    break;
            }

            // The start point is taken relative to Parent, which is the same reference
            // Thumb_DragDelta uses.
            _startPoint = Mouse.GetPosition(Parent as UIElement);
            _isMove = true;
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // A delta that arrives after the button was released ends the resize, even if
            // DragCompleted has not run yet.
            if (Mouse.LeftButton == MouseButtonState.Released || !_isMove)
            {
                _isMove = false;
                return;
            }

            // No resizing happens unless the hosted content is a FrameworkElement.
            if (Part_Content.Content == null || !(Part_Content.Content is FrameworkElement))
            {
                return;
            }

            // Calculate difference between current position and previous mouse position
            Point tempPoint = Mouse.GetPosition(Parent as UIElement);
            FrameworkElement container = Part_Content.Content as FrameworkElement;
            double diffWidth = 0.0, diffHeight = 0.0;

            // Each edge's new size is the old size plus or minus the mouse movement, and never
            // below 1. For example, a ContentWidth of 300 with the Left thumb moved from X 100 to
            // X 90 gives max(1, 300 - 90 + 100) = 310, so diffWidth is 10.
            switch (_resizeType)
            {
                case ResizeType.Right: diffWidth = Math.Max(1.0, ContentWidth + tempPoint.X - _startPoint.X) - ContentWidth; break;
                case ResizeType.Bottom: diffHeight = Math.Max(1.0, ContentHeight + tempPoint.Y - _startPoint.Y) - ContentHeight; break;
                case ResizeType.Left: diffWidth = Math.Max(1.0, ContentWidth - tempPoint.X + _startPoint.X) - ContentWidth; break;
                case ResizeType.Top: diffHeight = Math.Max(1.0, ContentHeight - tempPoint.Y + _startPoint.Y) - ContentHeight; break;
                case ResizeType.RightBottom:
                    diffWidth = Math.Max(1.0, ContentWidth + tempPoint.X - _startPoint.X) - ContentWidth;
                    diffHeight = Math.Max(1.0, ContentHeight + tempPoint.Y - _startPoint.Y) - ContentHeight;
                    break;
                case ResizeType.RightTop:
                    diffWidth = Math.Max(1.0, ContentWidth + tempPoint.X - _startPoint.X) - ContentWidth;
                    diffHeight = Math.Max(1.0, ContentHeight - tempPoint.Y + _startPoint.Y) - ContentHeight;
                    break;
                case ResizeType.LeftTop:
                    diffWidth = Math.Max(1.0, ContentWidth - tempPoint.X + _startPoint.X) - ContentWidth;
                    diffHeight = Math.Max(1.0, ContentHeight - tempPoint.Y + _startPoint.Y) - ContentHeight;
                    break;
                case ResizeType.LeftBottom:
                    diffWidth = Math.Max(1.0, ContentWidth - tempPoint.X + _startPoint.X) - ContentWidth;
                    diffHeight = Math.Max(1.0, ContentHeight + tempPoint.Y - _startPoint.Y) - ContentHeight;
                    break;
            }

            
            // Setting a non-zero ContentWidth or ContentHeight runs OnContentDesiredSizeChanged,
            // which binds the wrapper to the new size.
            ContentWidth += diffWidth;
            ContentHeight += diffHeight;
            _startPoint = tempPoint;
            
            // For a floating panel anchored left or top, dragging the left or top edge shifts that
            // offset by the growth so the opposite edge stays in place. For example, Left=100 with
            // diffWidth 10 becomes 90. Panels anchored right or bottom already keep that edge
            // fixed through their anchor.
            if (!IsDocked)
            {
                var useRight = double.IsNaN((double)GetValue(Canvas.LeftProperty));
                var useBottom = double.IsNaN((double)GetValue(Canvas.TopProperty));
                
                if (!useRight)
                {
                    if (_resizeType == ResizeType.Left || _resizeType == ResizeType.LeftTop || _resizeType == ResizeType.LeftBottom)
                    {
                        SetValue(Canvas.LeftProperty, (double)GetValue(Canvas.LeftProperty) - diffWidth);    
                    }
                }
                if (!useBottom)
                {
                    if (_resizeType == ResizeType.Top || _resizeType == ResizeType.LeftTop || _resizeType == ResizeType.RightTop)
                    {
                        SetValue(Canvas.TopProperty, (double)GetValue(Canvas.TopProperty) - diffHeight);
                    }
                }
            }
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Ends the resize so that later delta events are ignored until the next drag starts.
            _isMove = false;
        }
    }
}
