using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Base of the marker thumbs of a marker track (a normal marker, a chapter marker): a control
    /// whose DataContext is the MarkersListItem it shows; the derived thumbs add the mouse handling.
    /// </summary>
    public class MarkerThumbControlBase : ContentControl
    {
        public MarkerThumbControlBase()
        {
            Focusable = true;
        }
    }
}
