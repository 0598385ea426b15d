using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The caption bar of a window.
    /// </summary>
    public class WindowCaption : ContentControl
    {

    }
}
