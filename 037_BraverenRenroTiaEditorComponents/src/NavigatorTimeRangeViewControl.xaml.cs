/*
 * Code-behind that sets the model as DataContext before InitializeComponent, so elements created
 * from the markup inherit it from the start.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for NavigatorTimeRangeView.xaml
    /// </summary>
    public partial class NavigatorTimeRangeViewControl : UserControl
    {
        public NavigatorTimeRangeViewControl(IModel model)
        {
            this.DataContext = model;
            InitializeComponent();
        }
    }
}
