using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A button that can be dragged.
    /// </summary>
    public class DraggableButton : Button
    {

    }
}
