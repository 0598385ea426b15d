using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A panel whose children lie over each other.
    /// </summary>
    public class BraverenOverlayPanel : Grid
    {

    }
}
