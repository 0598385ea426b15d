/*
 * Shows the project-bin tags of the ProjectBinsTagTreeModel held in DataContext and keeps one
 * selected bin in step across the model's FilterSelectionModel, the model's SelectedTag, and the
 * labels JalreVia.ProjectBinSelectTag and ExportProjectBinsTag. On load it rebuilds and binds the
 * tree, attaches a SelectionAdorner for single replace-mode selection, and subscribes to selection
 * and model property changes; unload reverses this. A user click flows from the adorner through
 * the selection model to OnTagSelectionChanged, which stores the label and sets SelectedTag. A
 * model rebuild raises a notification that makes UpdateSelectedTag reselect the tag matching the
 * stored label. The ISelectionInfo members answer the adorner's item queries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public partial class ProjectBinsTagTreeViewControl: UserControl, ISelectionInfo<TagSelectCheckBoxEx, Tag>
    {
        /// <summary>
        /// Created in OnLoaded, then detached and set to null in OnUnloaded.
        /// </summary>
        private SelectionAdorner<TagSelectCheckBoxEx, Tag> _selectionAdorner;
        /// <summary>
        /// Holds the first item of the selection model, or null. Its label is mirrored in
        /// JalreVia.ProjectBinSelectTag.
        /// </summary>
        private Tag _selectedTag;
        public ProjectBinsTagTreeModel Model
        {
            get { return this.DataContext as ProjectBinsTagTreeModel; }
        }

        public ProjectBinsTagTreeViewControl()
        {
            InitializeComponent();
          
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must already be the tree model when Loaded fires; ProjectBinsTagTreeView
            // sets it in Initialize.
            TagEditorModel model = this.DataContext as TagEditorModel;
            model.UiDispatcher = this.Dispatcher;
            SelectionModel<Tag> selModel = model.FilterSelectionModel;
            Model.InitTagTree();
            // The tree is rebuilt before the children collection is bound as the ItemsSource.
            treeView.ItemsSource = Model.TagTree.Children;
            if (selModel != null)
            {
                _selectionAdorner = new SelectionAdorner<TagSelectCheckBoxEx, Tag>(treeView, this, selModel);
                _selectionAdorner.IsLassoEnabled = false;
                _selectionAdorner.CanClearSingleSelection = false;
                _selectionAdorner.ManualSelectionMode = SelectionAdornerSelectionMode.Replace;
                _selectionAdorner.IsNavigationEnabled = false;
                // The old selection is cleared before the stored label is restored, so the saved
                // bin wins over whatever was selected; the handler is attached after the clear,
                // which would otherwise empty the stored label.
                selModel.ClearSelectedItems(true);
                selModel.SelectionChanged += OnTagSelectionChanged;
                UpdateSelectedTag();
                // If the stored label matched a child, the selection handler has already run. If
                // nothing matched, the selection is still empty, so this call sets _selectedTag to
                // null and clears ProjectBinSelectTag.
                UpdateSelectedTagFromSelectionModel(selModel);
            }
            // Subscribed after the initial selection is restored, so that restoration raises no
            // property handling.
            Model.PropertyChanged += OnProjectBinsTagTreeModelPropertyChanged;
        }
        void OnProjectBinsTagTreeModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Activate" || e.PropertyName == "UpdateSelectedTag")
            {
                // When no bin is stored and the tree has children, the first child's label becomes
                // both the selected and the export tag.
                if (string.IsNullOrEmpty(JalreVia.ProjectBinSelectTag) && Model.TagTree.Children.Count > 0)
                {
                    JalreVia.ProjectBinSelectTag = (Model.TagTree.Children[0] as Tag).Label;
                    JalreVia.ExportProjectBinsTag = JalreVia.ProjectBinSelectTag;
                }
                UpdateSelectedTag();
            }
        }
        
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_selectionAdorner != null)
            {
                _selectionAdorner.Detach();
                _selectionAdorner = null;
            }
            TagEditorModel model = this.DataContext as TagEditorModel;
            // The selection model is read again from DataContext so that the handler subscribed in
            // OnLoaded is removed.
            SelectionModel<Tag> selModel = model.FilterSelectionModel;
            if (selModel != null)
            {
                selModel.SelectionChanged -= OnTagSelectionChanged;
            }
            Model.PropertyChanged -= OnProjectBinsTagTreeModelPropertyChanged;
        }

        private void OnTagSelectionChanged(object sender, System.EventArgs e)
        {
            SelectionModel<Tag> selModel = sender as SelectionModel<Tag>;
            UpdateSelectedTagFromSelectionModel(selModel);
            // The model's SelectedTag setter writes the label to ExportProjectBinsTag only when
            // the tag is not null.
            Model.SelectedTag = _selectedTag;
        }

        public void UpdateSelectedTag()
        {
            TagEditorModel model = this.DataContext as TagEditorModel;
            SelectionModel<Tag> selModel = model.FilterSelectionModel;
            // Only direct children of the root are searched, and the first label match wins.
            if (!string.IsNullOrEmpty(JalreVia.ProjectBinSelectTag))
            {
                foreach (Tag tag in Model.TagTree.Children)
                {
                    if (tag.Label == JalreVia.ProjectBinSelectTag)
                    {
                        // Clearing before adding leaves exactly the matching tag selected.
                        selModel.ClearSelectedItems(true);
                        selModel.AddItem(tag);
                        break;
                    }
                }
            }
            else
            {
                // With no stored label the export label is cleared, while the selection model is
                // left untouched.
                JalreVia.ExportProjectBinsTag = string.Empty;
            }
        }
        
        private void UpdateSelectedTagFromSelectionModel(SelectionModel<Tag> selModel)
        {
            // Only the first selected item counts.
            if (selModel.SelectedItems.Count > 0)
            {
                _selectedTag = selModel.SelectedItems[0];
                JalreVia.ProjectBinSelectTag = _selectedTag.Label;
            }
            else
            {
                _selectedTag = null;
                JalreVia.ProjectBinSelectTag = string.Empty;
            }
        }
        /// <summary>
        /// The first pass finds which of the two items comes first in model.Tags and swaps them if
        /// needed. The second pass collects the items inclusively from the earlier to the later.
        /// With Tags A, B, C, D, beginItem D and endItem B, B is met first, the two are swapped,
        /// and the result is B, C, D.
        /// </summary>
        public IEnumerable<Tag> GetItemsInRange(TagSelectCheckBoxEx beginElement, Tag beginItem, TagSelectCheckBoxEx endElement, Tag endItem)
        {
            ProjectBinTagEditorModel model = this.DataContext as ProjectBinTagEditorModel;
            bool inversed = false;
            foreach (Tag tag in model.Tags)
            {
                if (tag == beginItem)
                    break;
                if (tag == endItem)
                {
                    inversed = true;
                    break;
                }
            }
            if (inversed)
            {
                Tag t = endItem;
                endItem = beginItem;
                beginItem = t;
            }
            List<Tag> range = new List<Tag>();
            bool startCollecting = false;
            foreach (Tag tag in model.Tags)
            {
                if (!startCollecting)
                {
                    if (tag == beginItem)
                        startCollecting = true;
                }
                if (startCollecting)
                {
                    range.Add(tag);
                    if (tag == endItem)
                        break;
                }
            }
            return range;
        }

        #region SelectionAdorner implementation
        public IEnumerable<Tag> GetItemsInRect(Rect rect)
        {
            // Lasso selection is disabled in OnLoaded, and this method returns null.
            return null;
        }

        public IEnumerable<Tag> GetSelectableItems(TagSelectCheckBoxEx testElement, System.Windows.Media.HitTestParameters adornedParam, System.Windows.Media.HitTestParameters hitParam)
        {
            // Each checkbox selects only the tag held in its own DataContext.
            return new Tag[] { testElement.DataContext as Tag };
        }

        public IEnumerable<Tag> GetAllItems()
        {
            return null;
        }

        public void Navigate(TagSelectCheckBoxEx originElement, Tag originItem, SelectionAdornerNavigationPoint nav, object param, out TagSelectCheckBoxEx visual, out Tag item)
        {
            // NextItem and PreviousItem use WPF focus prediction downward and upward. Any other
            // value, or a predicted element that is not a TagSelectCheckBoxEx, returns the origin
            // element and item unchanged.
            DependencyObject predictedFocus = null;
            if (nav == SelectionAdornerNavigationPoint.NextItem)
                predictedFocus = originElement.PredictFocus(FocusNavigationDirection.Down);
            else if (nav == SelectionAdornerNavigationPoint.PreviousItem)
                predictedFocus = originElement.PredictFocus(FocusNavigationDirection.Up);

            TagSelectCheckBoxEx fe = predictedFocus as TagSelectCheckBoxEx;
            if (fe != null)
            {
                visual = fe;
                item = fe.DataContext as Tag;
            }
            else
            {
                visual = originElement;
                item = originItem;
            }
        }
        #endregion
    }
}
