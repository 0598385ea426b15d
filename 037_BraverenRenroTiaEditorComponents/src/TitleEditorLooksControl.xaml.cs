/*
 * Connects a title editor's layer tree view to layer selection and drag-and-drop reordering. When
 * the control loads, it reaches the LayerListModel through DataContext (TitleEditorView, then
 * TitleEditorModel) and attaches a SelectionAdorner that is driven by the model's layer selection.
 * It also configures the tree view found under the "treeView" resource key. A drag packs the
 * selected layers' labels and builds a feedback visual of their names. CanDrop asks the model
 * whether moving the selection to the hovered layer is allowed, and Dropped performs the move with
 * the same target and location mapping. The control also acts as the adorner's ISelectionInfo,
 * supplying range selection over the flattened layer list and Up, Down, Begin and End navigation,
 * and the file adds a children-count visibility converter and a name/index class that notifies on
 * change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TitleEditorLooksControl.xaml
    /// </summary>
    public partial class TitleEditorLooksControl : UserControl, ISelectionInfo<LayerSelectControl, HierarchicalLayer>
    {
        /// <summary>
        /// Margin passed to BesideChildMargin in both tree view setup paths below.
        /// </summary>
        private const double kLayerIndent = 5;

        /// <summary>
        /// Created in _this_Loaded only when the layer list exposes a selection model, so it stays
        /// null otherwise.
        /// </summary>
        private SelectionAdorner<LayerSelectControl, HierarchicalLayer> _selectionAdorner;

        public TitleEditorLooksControl()
        {
            InitializeComponent();
        }

        private void _this_Loaded(object sender, RoutedEventArgs e)
        {
             // A break anywhere in the chain (no view, a model that isn't a TitleEditorModel, a
             // layer list that isn't a LayerListModel) ends setup silently, with no adorner and no
             // drag-and-drop wiring.
             TitleEditorView view = DataContext as TitleEditorView;
             TitleEditorModel model = (view == null)? null : view.Model as TitleEditorModel;

             if(model == null)
                return;

             LayerListModel layerListModel = model.LayerListModel as LayerListModel;
             if(layerListModel == null)
                return;

             // Connect selection info
             SelectionModel<HierarchicalLayer> model2 = layerListModel.LayerSelectionModel;

             // The tree view is fetched as a resource under the key "treeView", not as a named
             // element, and several methods below repeat this lookup, so all of them depend on
             // that key.
             BraverenTreeView treeView = FindResource("treeView") as BraverenTreeView;
             if (model2 != null)
             {    
                 // Passing this control as the selection info makes the adorner call back into
                 // GetItemsInRange, GetSelectableItems and Navigate below.
                 _selectionAdorner = new SelectionAdorner<LayerSelectControl, HierarchicalLayer>(treeView, this, model2);
                // Lasso stays off because rectangle selection through GetItemsInRect throws
                // NotSupportedException.
                _selectionAdorner.IsLassoEnabled = false;
             }

              // Connect drag and drop
             if(treeView != null)
             {
                 treeView.AllowDragFlags = DragFlags.Any;   // Dragable layers
                 treeView.AllowDropFlags = DropFlags.AnyWithContainer;
                 treeView.ControlDropFlags = ControlDropFlags.Reorder;
                 treeView.BesideChildMargin = kLayerIndent;
                 // This format must match what OnLayerListBeginDrag writes and what the
                 // PreviewDragEnter, CanDrop and Dropped handlers test for.
                 treeView.DragDataFormat = DragDropFormats.IMGObjectList;
                 treeView.BeginDrag += new DraggingEventHandler(OnLayerListBeginDrag);
                 treeView.PreviewDragEnter += new DragEventHandler(OnLayerListPreviewDragEnter);
                 treeView.Dropped += new DroppedEventHandler(OnLayerListDropped);
                 treeView.CanDrop += new Braveren.AppFramework.WPF.CanDropEventHandler(OnLayerListCanDrop);
             } 
        }

        #region UI Event Handlers

        private void OnGroupLayerClick(object sender, RoutedEventArgs e)
        {
            TitleEditorView view = DataContext as TitleEditorView;
            if(view == null)
                return;

            // Each click flips the view's flag, so two clicks restore the original state.
            view.LayerGroupExpandState = !view.LayerGroupExpandState;
        }

        /// <summary>
        /// Applies the same configuration and subscriptions as _this_Loaded, but to the tree view
        /// that raised the event instead of the resource lookup.
        /// </summary>
        private void BraverenTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            BraverenTreeView treeView = sender as BraverenTreeView;
            if(treeView == null)
                return;

            treeView.AllowDragFlags = DragFlags.Any;   // Dragable layers
            treeView.AllowDropFlags = DropFlags.AnyWithContainer;
            treeView.ControlDropFlags = ControlDropFlags.Reorder;
            treeView.BesideChildMargin = kLayerIndent;
            treeView.DragDataFormat = DragDropFormats.IMGObjectList;
            treeView.BeginDrag += new DraggingEventHandler(OnLayerListBeginDrag);
            treeView.PreviewDragEnter += new DragEventHandler(OnLayerListPreviewDragEnter);
            treeView.Dropped += new DroppedEventHandler(OnLayerListDropped);
            treeView.CanDrop += new Braveren.AppFramework.WPF.CanDropEventHandler(OnLayerListCanDrop);
        }

        private void BraverenTreeView_Unloaded(object sender, RoutedEventArgs e)
        {
            BraverenTreeView treeView = sender as BraverenTreeView;
            if(treeView == null)
                return;

            // Removing with fresh delegate instances works because delegates compare equal by
            // target and method, so each -= drops one matching subscription.
            treeView.BeginDrag -= new DraggingEventHandler(OnLayerListBeginDrag);
            treeView.PreviewDragEnter -= new DragEventHandler(OnLayerListPreviewDragEnter);
            treeView.Dropped -= new DroppedEventHandler(OnLayerListDropped);
            treeView.CanDrop -= new Braveren.AppFramework.WPF.CanDropEventHandler(OnLayerListCanDrop);
        }

        #endregion

        #region Layer Drag and Drop

        private void OnLayerListBeginDrag(object sender, DraggingEventArgs e)
        {
            // With nothing selected, the method leaves the event args untouched: no feedback, no
            // effects and no data.
            if(LayerListModel.LayerSelectionModel.SelectedItems.Count == 0)
                return;

            // The feedback visual is an outer bordered StackPanel holding one bordered TextBlock
            // per selected layer name, in selection order.
            StackPanel panel = new StackPanel();
            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = new SolidColorBrush(Colors.White);
            border.CornerRadius = new CornerRadius(2);
            border.Padding = new Thickness(2);
            border.Child = panel;

            foreach(HierarchicalLayer layer in LayerListModel.LayerSelectionModel.SelectedItems)
            {
                TextBlock text = new TextBlock();
                text.Text = layer.Name;
                Border layerBorder = new Border();
                layerBorder.BorderThickness = new Thickness(1);
                layerBorder.BorderBrush = new SolidColorBrush(Colors.White);
                layerBorder.CornerRadius = new CornerRadius(2);
                layerBorder.Child = text;
                panel.Children.Add(layerBorder);
            }

            // The visual never joins a layout tree, so measuring with infinite space gives its
            // natural size. For example, a desired size of 60 by 40 yields a feedback offset of
            // (60, 40).
            border.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            e.DragFeedbackOffset = new Point(border.DesiredSize.Width, border.DesiredSize.Height);
            e.DragFeedback = new DragFeedbackControl(border);
            e.AllowedEffects = DragDropEffects.Move;

            // The payload carries each layer's Label, while the feedback shows each layer's Name.
            List<string> labels = new List<string>();
            foreach(HierarchicalLayer layer in LayerListModel.LayerSelectionModel.SelectedItems)
            {
                labels.Add(layer.Label);
            }

            // An existing data object is reused so that data already placed on it stays alongside
            // the label list.
            if(e.DataObject == null)
                e.DataObject = new DataObject();

            e.DataObject.SetData(DragDropFormats.IMGObjectList, labels);
        }

        private void OnLayerListPreviewDragEnter(object sender, DragEventArgs e)
        {
            // Only this control's layer payload restores AnyWithContainer. Other formats leave the
            // flags as they are.
            if(e.Data.GetDataPresent(DragDropFormats.IMGObjectList))
            {
                BraverenTreeView treeView = FindResource("treeView") as BraverenTreeView;
                if(treeView == null)
                    return;

                treeView.AllowDropFlags = DropFlags.AnyWithContainer;
            }
        }

        private void OnLayerListDropped(object sender, DropEventArgs e)
        {
            // Drops that carry any other payload are ignored.
            if(e.DragEventArgs.Data.GetDataPresent(DragDropFormats.IMGObjectList))
                OnLayerSelfDropped(sender, e);
        }

        private void OnLayerSelfDropped(object sender, DropEventArgs e)
        {
            // A drop onto something that isn't a TreeViewItem, or whose header isn't a
            // HierarchicalLayer, does nothing.
            HierarchicalLayer target = GetTarget(e);
            if(target == null)
                return;

            // The model moves the current selection, not the labels that were dragged, so this
            // relies on the selection staying unchanged during the drag.
            LayerListModel.MoveSelectedLayers(target, GetAddLayerLocation(e.DropFlags));
        }

        private AddLayerLocation GetAddLayerLocation(DropFlags dropLocation)
        {
            // Before maps to Above, Onto to Onto and After to Below. Any other value, including
            // None or combined flags, falls back to Below.
            AddLayerLocation location = AddLayerLocation.Below;
            switch(dropLocation)
            {
                case DropFlags.Onto:
                    location = AddLayerLocation.Onto;
                    break;
                case DropFlags.Before:
                    location = AddLayerLocation.Above;
                    break;
                case DropFlags.After:
                    location = AddLayerLocation.Below;
                    break;
            }
            return location;
        }

        private HierarchicalLayer GetTarget(DropEventArgs e)
        {
            TreeViewItem treeViewItem = e.RelatedTarget as TreeViewItem;
            if(treeViewItem == null)
                return null;

            // The header holds the data item bound to the tree item, which here is expected to be
            // the layer.
            return treeViewItem.Header as HierarchicalLayer;
        }

        private void OnLayerListCanDrop(object sender, DropEventArgs e)
        {
            // Mirrors OnLayerListDropped: only the layer payload can be dropped, and everything
            // else is refused.
            if(e.DragEventArgs.Data.GetDataPresent(DragDropFormats.IMGObjectList))
            {
                OnTagSelfCanDrop(sender, e);
                return;
            }

            SetNoDropAllow(e);
        }

        private void OnTagSelfCanDrop(object sender, DropEventArgs e)
        {
            HierarchicalLayer target = GetTarget(e);
            if(target == null)
            {
                SetNoDropAllow(e);
                return;
            }

            // Uses the same target and location that OnLayerSelfDropped would use, so the model's
            // query decides whether a move is shown.
            if(!LayerListModel.QueryMoveSelectedLayers(target, GetAddLayerLocation(e.DropFlags)))
            {
                SetNoDropAllow(e);
                return;
            }

            e.DragEventArgs.Effects = DragDropEffects.Move;
        }

        private void SetNoDropAllow(DropEventArgs e)
        {
            e.DragEventArgs.Effects = DragDropEffects.None;
            // Clearing the drop flags and feedback flags, and not just Effects, also removes the
            // tree view's drop-position feedback.
            e.DropFlags = DropFlags.None;
            e.FeedbackDropFlags = DropFlags.None;
        }

        #endregion

        #region ISelectionInfo<LayerSelectControl, HierarchicalLayer>

/// <summary>
/// this function return null, it will make hit testing perform once
/// in approciate coordinator.
/// </summary>
        public IEnumerable<HierarchicalLayer> GetAllItems()
        {
            return null;
        }

/// <summary>
/// This routine simply grab all elements between the given beginning and ending elements
/// </summary>
        public IEnumerable<HierarchicalLayer> GetItemsInRange(LayerSelectControl beginElement,
                                                              HierarchicalLayer beginItem,
                                                              LayerSelectControl endElement,
                                                              HierarchicalLayer endItem)
        {
            LayerListModel layerListModel = LayerListModel;
            
            bool reverselyAdding = false;
            // The first pass finds which endpoint appears first in the flattened order returned by
            // GetDecendents. If endItem comes first, the endpoints are swapped so the second pass
            // always walks forward. For example, with list A, B, C, D, begin D and end B, B is met
            // first and the result is B, C, D.
            List<HierarchicalLayer> list = layerListModel.GetDecendents(layerListModel.LayerTree);
            foreach(HierarchicalLayer layer in list)
            {
                if (layer == beginItem)
                {
                    break;
                }
                if (layer == endItem)
                {
                    reverselyAdding = true;
                    break;
                }
            }
            if(reverselyAdding)
            {                             // swap items
                HierarchicalLayer tmp = endItem;
                endItem = beginItem;
                beginItem = tmp;
            }

            List<HierarchicalLayer> mList = new List<HierarchicalLayer>();

            bool addLayer = false;
            // Collects from beginItem through endItem inclusive. If beginItem is absent the result
            // is empty, if endItem is absent it runs to the end of the list, and when both are the
            // same item the result is that single layer.
            foreach (HierarchicalLayer Layer in list)
            {
                if(!addLayer && Layer == beginItem)
                {
                    addLayer = true;
                }

                if (addLayer)
                {
                    mList.Add(Layer);
                    if (Layer == endItem)
                    {
                        break;
                    }
                }
            }
            return mList;
        }

        public IEnumerable<HierarchicalLayer> GetItemsInRect(Rect rect)
        {
            // Rectangle selection is unavailable, which is why the lasso is disabled in
            // _this_Loaded.
            throw new NotSupportedException();
        }

/// <param name="testElement"><see cref="LayerSelectControl"/> we are currently trying to retrieve a layer for.</param>
        public IEnumerable<HierarchicalLayer> GetSelectableItems(LayerSelectControl testElement,
                                                                 System.Windows.Media.HitTestParameters adornedParam,
                                                                 System.Windows.Media.HitTestParameters hitParam)
        {
            // Always returns a one-element array, whose element is null when the control's
            // DataContext isn't a HierarchicalLayer.
            return new[] { testElement.DataContext as HierarchicalLayer };
        }

        public void Navigate(LayerSelectControl originElement,
                             HierarchicalLayer originItem,
                             SelectionAdornerNavigationPoint nav,
                             object param,
                             out LayerSelectControl visual,
                             out HierarchicalLayer item)
        {
            // The UP, DOWN, and last two navigation points (HOME, END) need handled here
            // LEFT, RIGHT, ROW_UP, ROW_DOWN, must be handled elsewhere
            DependencyObject nextControl = null;
            // Up and Down use WPF focus prediction from the origin control. Begin and End take the
            // tree view's first or last item in its Items collection.
            BraverenTreeView treeView = FindResource("treeView") as BraverenTreeView;

            if (nav == SelectionAdornerNavigationPoint.Down)
            {
                nextControl = originElement.PredictFocus(System.Windows.Input.FocusNavigationDirection.Down);
            }
            else if (nav == SelectionAdornerNavigationPoint.Up)
            {
                nextControl = originElement.PredictFocus(System.Windows.Input.FocusNavigationDirection.Up);
            }
            else if (nav == SelectionAdornerNavigationPoint.Begin)
            {
                if (treeView != null && treeView.Items.Count > 0)
                    nextControl = TryGetFromTreeView(treeView.Items[0]);
            }
            else if (nav == SelectionAdornerNavigationPoint.End)
            {
                if (treeView != null && treeView.Items.Count > 0)
                    nextControl = TryGetFromTreeView(treeView.Items[treeView.Items.Count - 1]);
            }

            // Left, Right, row moves, or a focus prediction that lands on a non-LayerSelectControl
            // all reach the fallback below.
            LayerSelectControl ctlChild = nextControl as LayerSelectControl;
            if (ctlChild != null)     
            {
                visual = ctlChild;
                item = ctlChild.DataContext as HierarchicalLayer;
                return;
            }

            // If we failed to navigate to another item then fall back to a point in the communication we are most likely
            // to lock on.
            var projBinViewModel = LayerListModel;
            if (projBinViewModel != null)
            {
                LayerSelectControl Control = null;

                // The fallback prefers the first selected layer and otherwise uses the tree view's
                // first item, and either choice needs a resolvable container control.
                item = null;
                if (projBinViewModel.LayerSelectionModel.SelectedItems.Count > 0)
                {
                    item = projBinViewModel.LayerSelectionModel.SelectedItems[0];
                    Control = TryGetFromTreeView(item);
                }
                else if (treeView != null && treeView.Items.Count > 0)
                {
                    object obj = treeView.Items[0];
                    if (obj is HierarchicalLayer)
                    {
                        item = obj as HierarchicalLayer;
                        Control = TryGetFromTreeView(item);
                    }
                }

                // Both a control and an item are required. Otherwise the method ends at the origin
                // below.
                if (Control != null && item != null)     
                {
                    visual = Control;
                    return;
                }
            }
            // This might result in an off UI focus state, but we do this to avoid a crash.

            visual = originElement;
            // Returning the origin guarantees both out parameters are assigned on every path.
            item = originItem;
        }

        private LayerSelectControl TryGetFromTreeView(Object obj)
        {
            BraverenTreeView treeView = FindResource("treeView") as BraverenTreeView;
            if(treeView == null)
                return null;

            if(obj == null)
                return null;

            if(!(obj is HierarchicalLayer))
                return null;

            HierarchicalLayer layer = (obj as HierarchicalLayer);

            ItemContainerGenerator itemContainerGen = treeView.ItemContainerGenerator;
            // ContainerFromItem on the tree view's own generator resolves only items of its Items
            // collection that have a generated container. It returns null otherwise, which makes
            // this method return null.
            DependencyObject treeViewItem = itemContainerGen.ContainerFromItem(layer);
            if(treeViewItem != null)
            {
                // The layer's select control is looked for inside the container's visual tree, and
                // any other result is treated as not found.
                DependencyObject control = VisualTree.FindAssignableChild(treeViewItem, typeof(LayerSelectControl));
                if(control is LayerSelectControl)
                    return control as LayerSelectControl;
            }

            return null;
        }

        #endregion

        private LayerListModel LayerListModel
        {
            get
            {
                // Follows the same chain as _this_Loaded and yields null when any link is missing
                // or of another type.
                TitleEditorView view = DataContext as TitleEditorView;
                TitleEditorModel model = (view == null)? null : view.Model as TitleEditorModel;
                if(model == null)
                    return null;

                return model.LayerListModel as LayerListModel;
            }
        }
    }

    #region Convertors

    /// <summary>
    /// Converter that shows an element only when its collection of children is not empty.
    /// </summary>
    public class ChildrenCountToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        // Implement this method to convert a value of the source to target.
        // Return the result of the conversion.

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a non-empty ObservableCollection<TreeNode> gives Visible. Null, any other type,
            // or an empty collection gives Collapsed.
            var children = value as ObservableCollection<TreeNode>;
            return (children != null && children.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        // Implement this method to convert a value to source from target.
        // The is a reverse conversion of Convert method.
        // Return the result of the conversion.

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter works one way only, so bindings that write back get
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }

    #endregion

    #region MovieEditor Template Selector

    /// <summary>
    /// Holds a name and an index, raising PropertyChanged only when an assigned value differs from
    /// the current one.
    /// </summary>
    public class AssetCategoryStruct : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Starts as an empty string rather than null, so the first assignment of an empty string
        /// raises no notification.
        /// </summary>
        private string _name = string.Empty;
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Starts at -1. Only assignments through Index raise PropertyChanged, not writes to this
        /// field.
        /// </summary>
        public int _index = -1;
        public int Index
        {
            get => _index;
            set
            {
                if (_index != value)
                {
                    _index = value;
                    OnPropertyChanged("Index");
                }
            }
        }
    }

    #endregion
}
