using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The trim editor's transport bar: shows the transport view that its TrimEditorTransportView
    /// (the DataContext) creates.
    /// </summary>
    public class TrimEditorTransportControl : Grid
    {
        public TrimEditorTransportControl()
        {
            ContentControl transport = new ContentControl();
            transport.SetBinding(ContentControl.ContentProperty, new Binding("TrimTransportView.UIElement"));
            Children.Add(transport);
        }
    }
}
