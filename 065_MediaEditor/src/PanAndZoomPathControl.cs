/*
 * Declares an empty WPF user control with no behavior of its own.
 */
using System.Windows.Controls;

namespace MediaEditor
{
    public class PanAndZoomPathControl : UserControl
    {
    }
}
