/*
 * Hosts the navigator scroller's XAML content, taking the model as its data context before the
 * markup is loaded.
 */
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for NavigatorScrollerView.xaml
    /// </summary>
    public partial class NavigatorScrollerViewControl : UserControl
    {
        public NavigatorScrollerViewControl(IModel model)
        {
            DataContext = model;
            InitializeComponent();
        }
    }
}
