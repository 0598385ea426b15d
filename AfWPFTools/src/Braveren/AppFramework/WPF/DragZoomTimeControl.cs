using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Zooms a time range by dragging.
    /// </summary>
    public class DragZoomTimeControl : Control
    {

    }
}
