using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A window of the developer tools that shows the process's memory.
    /// </summary>
    public class VMMapWindow : Window
    {
        public VMMapWindow()
        {
            Title = "VM Map";
            Width = 640;
            Height = 480;
        }
    }
}
