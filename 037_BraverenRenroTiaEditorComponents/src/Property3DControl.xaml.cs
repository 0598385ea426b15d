/*
 * Wires the mask editor model to the tools element while the control is loaded. On load it
 * subscribes the tools' handlers to the model's shape-refresh and property-change events and hands
 * the model to the tools as their DataContext. On unload it removes those same handlers.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for Property3D.xaml
    /// </summary>
    public partial class Property3DControl : UserControl
    {
        public Property3DControl()
        {
            InitializeComponent();

            Loaded += new RoutedEventHandler(UserControl_Loaded);
            Unloaded += new RoutedEventHandler(UserControl_Unloaded);
        }

        public void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as MaskEditorModel;
            if (model != null)
            {
                // Removing each handler before adding it keeps a single subscription even when
                // Loaded fires several times.
                model.RefreshPanelSourceShapeEvent -= tools.OnRefreshShapes;
                model.RefreshPanelSourceShapeEvent += tools.OnRefreshShapes;
                model.PropertyChanged -= tools.OnMaskModelPropertyChanged;
                model.PropertyChanged += tools.OnMaskModelPropertyChanged;
            }
            // This is assigned even when the DataContext is not a MaskEditorModel, in which case
            // tools gets null.
            tools.DataContext = model;
        }

        public void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as MaskEditorModel;
            if (model != null)
            {
                model.RefreshPanelSourceShapeEvent -= tools.OnRefreshShapes;
                model.PropertyChanged -= tools.OnMaskModelPropertyChanged;
            }
        }

        // Inspector
        private void InspectorDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Re-reads the inspector's items so they reflect the new data context.
            Inspector.Items.Refresh();
        }
    }
}
