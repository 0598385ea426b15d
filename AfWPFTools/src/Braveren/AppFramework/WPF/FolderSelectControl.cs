using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Lets the user pick a folder.
    /// </summary>
    public class FolderSelectControl : Control
    {

    }
}
