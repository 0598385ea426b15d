using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The panorama editor's anchor point list: one row for each anchor point of its DataContext.
    /// </summary>
    public class TimelinePanoramaParameters : UserControl
    {
        public TimelinePanoramaParameters()
        {
            ItemsControl list = new ItemsControl();
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            Content = list;
        }
    }
}
