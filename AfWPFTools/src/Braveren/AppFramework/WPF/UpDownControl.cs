using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Steps a value up and down.
    /// </summary>
    public class UpDownControl : Control
    {

    }
}
