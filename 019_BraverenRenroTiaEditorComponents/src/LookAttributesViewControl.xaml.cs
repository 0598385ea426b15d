/*
 * Handles the look attributes panel: it keeps a typed reference to the LookAttributesModel in its
 * DataContext, feeds it to the XAML's model data provider, and turns UI events into model calls.
 * Renaming, expanding and reordering details all go through that model, by detail ID or by list
 * index. Drag and drop moves one detail at a time, picked up by its expander header. Every handler
 * that calls the model returns early while no LookAttributesModel is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for LookAttributesViewControl.xaml
    /// </summary>
    public partial class LookAttributesViewControl : UserControl
    {
        public LookAttributesViewControl(IModel model)
        {
            // The DataContext is set before InitializeComponent so that bindings built from the
            // XAML see the model at once.
            this.DataContext = model;
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;
            // The handler is attached after the DataContext was set, so the first update is run by
            // hand.
            UpdateDataContext();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDataContext();
        }

        private void UpdateDataContext()
        {
            _lookModel = this.DataContext as LookAttributesModel;
            // When the new DataContext is not a LookAttributesModel, the field becomes null and
            // the provider keeps its previous object.
            if(_lookModel == null) return;

            BraverenObjectDataProvider LookModelProvider = Resources["model"] as BraverenObjectDataProvider;
            if(LookModelProvider != null)
            {
                LookModelProvider.ObjectInstance = _lookModel;
                LookModelProvider.Refresh();
            }
        }

        private void OnDetailNameTextBoxChanged(object sender, EditTextChangedEventArgs e)
        {
            if(_lookModel == null) return;

            // figure out which look detail this goes with
            //
            FrameworkElement DetailElement = sender as FrameworkElement;
            LookAttributesModel.Detail Detail = DetailElement.DataContext as LookAttributesModel.Detail;
            if(Detail != null)
            {
                // Clearing the name restores the detail's display name instead of renaming it to
                // an empty string.
                if(string.IsNullOrEmpty(e.NewText) == true)
                {
                    Detail.RefreshDisplayName();
                }
                else
                {
                    _lookModel.RenameDetailCommand(e.NewText, Detail.ID);
                }
            }
        }
        
        #region Drag and Drop

        private void OnLooksListBoxCanDrag(object sender, CanDragEventArgs e)
        {
            // We only support drag and drop from the item expander header
            // if we need to support it from the content, we have to figure out the difference between slider dragging
            // and det our drag and drop in that case.
            //
            if(VisualTree.FindParentName(e.MouseButtonEventArgs.OriginalSource as FrameworkElement, "HeaderSite") != null)
            {
                e.CanDrag = true;
            }
        }

        private void OnLooksListBoxBeginDrag(object sender, DraggingEventArgs e)
        {
            IList<int> Indexes = new List<int>();

            // The container the drag started on gives the source index; the list holds exactly one
            // index.
            int Index = LooksListBox.ItemContainerGenerator.IndexFromContainer(e.RelatedSource as DependencyObject);
            Indexes.Add(Index); // add source index to content being sent

            // The index list travels under the look detail format, which CanDrop and Dropped test
            // for before reading it.
            e.DataObject = new DataObject(DragDropFormats.IMGLookDetail, Indexes);
            e.AllowedEffects = DragDropEffects.All;
        }

        private void OnLooksListBoxCanDrop(object sender, DropEventArgs e)
        {
            DragDropEffects Effects = DragDropEffects.None;

            if(e.DragEventArgs.Data.GetDataPresent(DragDropFormats.IMGLookDetail) == true)
            {
                // figure out the index we are dragging to
                //
                int DropTargetIndex = LooksListBox.ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);
                IList<int> DropSourceIndexes = e.DragEventArgs.Data.GetData(DragDropFormats.IMGLookDetail) as IList<int>;

                int DropSourceIndex = DropSourceIndexes[0]; // move 1 at a time for now

                // Worked example for the checks below: with the source at index 2, dropping after
                // item 1 or before item 3 would leave it where it is, so both give no effect,
                // while dropping after item 3 or before item 1 is allowed.
                if(DropFlags.After == e.DropFlags)
                {
                    // see if it's not just right above to target
                    if(DropTargetIndex > DropSourceIndex || DropTargetIndex < DropSourceIndex - 1)
                    {
                        Effects = DragDropEffects.All;
                    }
                }

                if(DropFlags.Before == e.DropFlags)
                {
                    // see if it's not just right below to target
                    if(DropTargetIndex > DropSourceIndex + 1 || DropTargetIndex < DropSourceIndex)
                    {
                        Effects = DragDropEffects.All;
                    }
                }
            }

            // Effects stays None for any other data format, which tells the drag source that the
            // drop is refused.
            e.DragEventArgs.Effects = Effects;
        }

        private void OnLooksListBoxDropped(object sender, DropEventArgs e)
        {
            if(_lookModel == null) return;

            if(e.DragEventArgs.Data.GetDataPresent(DragDropFormats.IMGLookDetail) == true)
            {
                // figure out the index we are dragging to
                //
                int DropTargetIndex = LooksListBox.ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);
                IList<int> DropSourceIndexes = e.DragEventArgs.Data.GetData(DragDropFormats.IMGLookDetail) as IList<int>;

                int DropSourceIndex = DropSourceIndexes[0]; // move 1 at a time for now

                // Removing the source first shifts later items down by one, so a later target
                // index is reduced. For example, source 1 dropped after target 4 becomes a move to
                // after index 3.
                if(DropTargetIndex > DropSourceIndex)
                {
                    DropTargetIndex--;
                }

                if(DropFlags.After == e.DropFlags)
                {
                    // The last argument tells the model whether to place the detail after (true)
                    // or before (false) the adjusted target.
                    _lookModel.MoveDetailsCommand(DropSourceIndex, DropTargetIndex, true);
                }
                else if(DropFlags.Before == e.DropFlags)
                {
                    _lookModel.MoveDetailsCommand(DropSourceIndex, DropTargetIndex, false);
                }
            }
        }

        #endregion

        private void OnDetailExpandedChanged(object sender, RoutedEventArgs e)
        {
            Expander itemExpander = sender as Expander;

            if(_lookModel == null) return;

            LookAttributesModel.Detail detail = itemExpander.DataContext as LookAttributesModel.Detail;
            _lookModel.ExpandDetail(detail.ID, itemExpander.IsExpanded);
        }

        private void SettingsExpandableControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LookAttributesModel.Detail Detail = (sender as SettingsExpandableControl).DataContext as LookAttributesModel.Detail;
            if(Detail != null)
            {
                ValuePropertyBag Bag = Detail.PropertyBag;
                if(Bag != null)
                {
                    // Only ExtendedTitleParameterValueProperty entries follow the control's
                    // visibility; other properties in the bag keep their own Visible value.
                    foreach(ValuePropertyBase valueProperty in Bag.ValuePropertyList)
                    {
                        ExtendedTitleParameterValueProperty extensibleValueProperty = valueProperty as ExtendedTitleParameterValueProperty;
                        if(extensibleValueProperty != null)
                        {
                            extensibleValueProperty.Visible = (bool)e.NewValue;
                        }
                    }
                }
            }
        }

        private LookAttributesModel _lookModel;
    }
}
