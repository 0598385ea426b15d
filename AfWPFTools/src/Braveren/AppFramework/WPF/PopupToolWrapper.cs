using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Wraps a tool shown in a popup.
    /// </summary>
    public class PopupToolWrapper : ContentControl
    {

    }
}
