using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A menu item of a view command.
    /// </summary>
    public class ViewCommandMenuItem : MenuItem
    {

    }
}
