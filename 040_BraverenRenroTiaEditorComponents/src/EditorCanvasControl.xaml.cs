/*
 * Hosts editor items on a floating canvas between a left and a right dock panel, with an optional
 * main canvas underneath. On load, dockable items placed near a side edge move into the matching
 * dock panel. DockItem and UnDockItem move items between the canvas and the panels later. The
 * control also keeps a most-recent-first list of activated nested windows so that
 * CloseTopNestedItem can close the latest closable one. Shutdown undoes the event subscriptions
 * and shuts down every editor item in all three containers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for EditorCanvasControl.xaml
    /// </summary>
    [ContentProperty("CanvasItems")]
    public partial class EditorCanvasControl : ContentControl
    {
        /// <summary>
        /// Because CanvasItems is the ContentProperty and the constructor points it at
        /// FloatingItemsCanvas.Children, children declared in XAML are added straight to the
        /// floating canvas.
        /// </summary>
        public static readonly DependencyProperty CanvasItemsProperty =
            DependencyProperty.Register("CanvasItems", typeof(UIElementCollection),
                                        typeof(EditorCanvasControl));

        // The minimum distance to judge that editor is near the left or right side of the canvas. Unit is DIPs
        public static double dDockProximity = 5;

        /// <summary>
        /// The registered name is "AvailableDockingPanels" and the default is All, so both sides
        /// accept docked items unless it is restricted.
        /// </summary>
        public static readonly DependencyProperty AvalibleDockingPanelsProperty =
            DependencyProperty.Register("AvailableDockingPanels", typeof(AvalibleDockPanels),
                                        typeof(EditorCanvasControl), new PropertyMetadata(AvalibleDockPanels.All));

        /// <summary>
        /// Index 0 is the most recently activated closable item. Items are added here on load and
        /// in nestedItem_OnActivated, and removed only in nestedItem_OnClosed and
        /// nestedItem_OnActivated.
        /// </summary>
        private readonly List<INestedWindowItem> _activeNestedItemsStack = new List<INestedWindowItem>();

        public EditorCanvasControl()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because FloatingItemsCanvas only exists once
            // the XAML has been loaded.
            CanvasItems = FloatingItemsCanvas.Children;
            // Docking is deferred to Loaded so that all children from XAML are already in the
            // canvas when their positions are checked.
            Loaded += OnEditorCanvasControlLoad;
        }

        public UIElementCollection CanvasItems
        {
            get => (UIElementCollection) GetValue(CanvasItemsProperty);
            set => SetValue(CanvasItemsProperty, value);
        }

        public AvalibleDockPanels AvailableDockingPanels
        {
            get => (AvalibleDockPanels) GetValue(AvalibleDockingPanelsProperty);
            set => SetValue(AvalibleDockingPanelsProperty, value);
        }

        /// <summary>
        /// Main canvas, can be placed underneath the floating and docked items
        /// </summary>
        public static readonly DependencyProperty MainCanvasProperty =
            DependencyProperty.Register("MainCanvas", typeof(UIElement), typeof(EditorCanvasControl),
                                        new UIPropertyMetadata(OnMainCanvasContentChanged));

        public UIElement MainCanvas
        {
            get => (UIElement) GetValue(MainCanvasProperty);
            set => SetValue(MainCanvasProperty, value);
        }

        /// <summary>
        /// A new value that is not a UIElement becomes null, which empties the host element.
        /// </summary>
        private static void OnMainCanvasContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as EditorCanvasControl).mainCanvas.Child = e.NewValue as UIElement;
        }

        /// <summary>
        /// Docking must finish before the subscription loop, because items moved into a dock panel
        /// are no longer in CanvasItems and so are not subscribed.
        /// </summary>
        private void OnEditorCanvasControlLoad(object sender, RoutedEventArgs e)
        {
            var dockLeft = new List<UIElement>();
            var dockRight = new List<UIElement>();
            foreach (UIElement item in FloatingItemsCanvas.Children)
            {
                // Only EditorCanvasItem children that can dock pass this test; the dock panels
                // measure and arrange EditorCanvasItem children only, so any other child floats.
                if (item is EditorCanvasItem && (item as EditorCanvasItem).CanDock)
                {
                    // Canvas.Left wins over Canvas.Right. For example, Left = 3 docks left because
                    // 3 < 5, Left = NaN with Right = 2 docks right, and Left = 10 stays floating.
                    // A negative Left also docks left.
                    var left = (double) item.GetValue(Canvas.LeftProperty);
                    var bDockFound = false;
                    if (double.IsNaN(left))
                    {
                        var right = (double) item.GetValue(Canvas.RightProperty);
                        if (!double.IsNaN(right))
                        {
                            if (right < dDockProximity)
                            {
                                dockRight.Add(item);
                                bDockFound = true;
                            }
                        }
                    }
                    else
                    {
                        if (left < dDockProximity)
                        {
                            dockLeft.Add(item);
                            bDockFound = true;
                        }
                    }

                    // Clearing all four Canvas offsets leaves layout to the dock panel, and an
                    // infinite OverrideMaxHeight removes the floating height cap.
                    if (bDockFound)
                    {
                        item.ClearValue(Canvas.LeftProperty);
                        item.ClearValue(Canvas.RightProperty);
                        item.ClearValue(Canvas.TopProperty);
                        item.ClearValue(Canvas.BottomProperty);
                        ((EditorCanvasItem) item).OverrideMaxHeight = double.PositiveInfinity;
                    }
                }
            }

            // Removal happens after the scan, because changing FloatingItemsCanvas.Children while
            // the loop above iterates it would break the enumeration.
            foreach (FrameworkElement item in dockLeft)
            {
                FloatingItemsCanvas.Children.Remove(item);
                item.HorizontalAlignment = HorizontalAlignment.Left;
                leftDockPanel.Children.Add(item);
            }

            foreach (FrameworkElement item in dockRight)
            {
                FloatingItemsCanvas.Children.Remove(item);
                item.HorizontalAlignment = HorizontalAlignment.Right;
                rightDockPanel.Children.Add(item);
            }

            foreach (object canvasItem in CanvasItems)
            {
                var nestedItem = canvasItem as INestedWindowItem;
                if (nestedItem != null)
                {
                    nestedItem.OnActivated += nestedItem_OnActivated;
                    nestedItem.OnClosed += nestedItem_OnClosed;
                    // Items already activated at load are appended in canvas order, whatever their
                    // CanClose value.
                    if (nestedItem.IsActivated)
                    {
                        _activeNestedItemsStack.Add(nestedItem);
                    }
                }
            }
        }

        private void nestedItem_OnClosed(INestedWindowItem item)
        {
            if (_activeNestedItemsStack.Contains(item))
            {
                _activeNestedItemsStack.Remove(item);
            }
        }

        /// <summary>
        /// Removing and reinserting moves a re-activated item to the front. An item that cannot
        /// close is dropped from the list, so CloseTopNestedItem never targets it.
        /// </summary>
        private void nestedItem_OnActivated(INestedWindowItem item)
        {
            if (_activeNestedItemsStack.Contains(item))
            {
                _activeNestedItemsStack.Remove(item);
            }

            if (item.CanClose)
            {
                _activeNestedItemsStack.Insert(0, item);
            }
        }

        /// <summary>
        /// Returns true once Close has been called on the front item. The entry leaves the list
        /// only if the item then raises OnClosed.
        /// </summary>
        public bool CloseTopNestedItem()
        {
            if (_activeNestedItemsStack.Count > 0)
            {
                (_activeNestedItemsStack[0]).Close();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Invalidating the panel's measure re-runs its height distribution for the changed item.
        /// Items that are not docked are ignored.
        /// </summary>
        public void RefreshDockedItem(EditorCanvasItem item)
        {
            if (leftDockPanel.Children.Contains(item))
            {
                leftDockPanel.InvalidateMeasure();
            }
            else if (rightDockPanel.Children.Contains(item))
            {
                rightDockPanel.InvalidateMeasure();
            }
        }

        public void UnDockItem(EditorCanvasItem item)
        {
            if (!item.IsDocked)
            {
                return;
            }

            // When undocked, the item is capped at 80% of the canvas height, for example 400 when
            // the canvas is 500 high.
            item.ClearValue(MaxHeightProperty);
            var canvasItem = item;
            if (canvasItem.OverrideMaxHeight != FloatingItemsCanvas.ActualHeight * 0.8)
            {
                canvasItem.OverrideMaxHeight = FloatingItemsCanvas.ActualHeight * 0.8;
                if (canvasItem.UseAllAvailableHeight)
                {
                    // NaN drops the explicit Height that the docking panel assigns to items using
                    // all available height, so the item sizes itself again.
                    canvasItem.Height = double.NaN;
                }
            }

            if (leftDockPanel.Children.Contains(item))
            {
                leftDockPanel.Children.Remove(item);
            }
            else if (rightDockPanel.Children.Contains(item))
            {
                rightDockPanel.Children.Remove(item);
            }

            // The item is added back to the canvas only when it has no parent after removal.
            if (item.Parent == null)
            {
                FloatingItemsCanvas.Children.Add(item);
            }
        }

        /// <summary>
        /// Each item's Shutdown method is called.  This a useful place to unsubscribe from events.
        /// </summary>
        public void Shutdown()
        {
            // These unsubscribe only items still in CanvasItems, which matches the set subscribed
            // on load.
            foreach (object item in CanvasItems)
            {
                var nestedItem = item as INestedWindowItem;
                if (nestedItem != null)
                {
                    nestedItem.OnActivated -= nestedItem_OnActivated;
                    nestedItem.OnClosed -= nestedItem_OnClosed;
                }
            }

            // These loops shut down every EditorCanvasItem child and skip any other element
            // type.
            foreach (UIElement item in leftDockPanel.Children)
            {
                (item as EditorCanvasItem)?.Shutdown();
            }

            foreach (UIElement item in rightDockPanel.Children)
            {
                (item as EditorCanvasItem)?.Shutdown();
            }

            foreach (UIElement item in FloatingItemsCanvas.Children)
            {
                (item as EditorCanvasItem)?.Shutdown();
            }
        }

        /// <summary>
        /// Docking only acts on items currently floating whose side is allowed; for example,
        /// OnlyLeft with bLeft false does nothing. Undocking acts only on items not on the floating
        /// canvas.
        /// </summary>
        public void DockItem(EditorCanvasItem item, bool bDock, bool bLeft)
        {
            //When it's a Script side bin, should not dock
            bool isLeftOrRightDockingAvilable = ((AvailableDockingPanels == AvalibleDockPanels.OnlyLeft && bLeft)
                                                 || (AvailableDockingPanels == AvalibleDockPanels.OnlyRight && !bLeft)
                                                 || (AvailableDockingPanels == AvalibleDockPanels.All));

            if (bDock && FloatingItemsCanvas.Children.Contains(item) && isLeftOrRightDockingAvilable)
            {
                item.ClearValue(MaxHeightProperty);
                var canvasItem = item;
                // Infinity lets the docking panel decide the height instead of the floating cap.
                if (canvasItem.OverrideMaxHeight != double.PositiveInfinity)
                {
                    canvasItem.OverrideMaxHeight = double.PositiveInfinity;
                }

                FloatingItemsCanvas.Children.Remove(item);
                if (bLeft)
                {
                    item.HorizontalAlignment = HorizontalAlignment.Left;
                    leftDockPanel.Children.Add(item);
                }
                else
                {
                    if (AvailableDockingPanels == AvalibleDockPanels.All ||
                        AvailableDockingPanels == AvalibleDockPanels.OnlyRight)
                    {
                        item.HorizontalAlignment = HorizontalAlignment.Right;
                        rightDockPanel.Children.Add(item);
                    }
                }
            }
            else if (bDock == false && FloatingItemsCanvas.Children.Contains(item) == false)
            {
                UnDockItem(item);
            }
        }
    }
}
