using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A tool bar shown in a popup.
    /// </summary>
    public class PopupToolBar : ItemsControl
    {

    }
}
