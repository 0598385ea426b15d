using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The base of the program's windows.
    /// </summary>
    public class BraverenWindow : Window
    {
    }
}
