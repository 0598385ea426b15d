using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// The title's layers as a tree (the layer list model's LayerTree, each layer with its
    /// children); selecting a layer selects it in the model.
    /// </summary>
    public class LayerListViewControl : UserControl
    {
        private readonly TreeView _tree = new TreeView();

        /// <summary>
        /// The view that shows this control; its owner clears it on shutdown.
        /// </summary>
        public LayerListView View { get; set; }

        public LayerListViewControl(IModel model)
        {
            HierarchicalDataTemplate template = new HierarchicalDataTemplate();
            template.ItemsSource = new Binding("Children");
            FrameworkElementFactory name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            template.VisualTree = name;
            _tree.ItemTemplate = template;
            _tree.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("LayerTree.Children"));
            _tree.SelectedItemChanged += OnSelectedItemChanged;
            Content = _tree;
            DataContext = model;
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            LayerListModel model = DataContext as LayerListModel;
            HierarchicalLayer layer = e.NewValue as HierarchicalLayer;
            if (model != null && layer != null && model.LayerSelectionModel != null)
            {
                model.LayerSelectionModel.SetSelectedItem(layer);
            }
        }
    }
}
