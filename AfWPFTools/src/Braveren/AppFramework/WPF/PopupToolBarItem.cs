using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An item of a PopupToolBar: a control whose DataContext the tool bar's owner sets to its model.
    /// </summary>
    public class PopupToolBarItem : ContentControl
    {
    }
}
