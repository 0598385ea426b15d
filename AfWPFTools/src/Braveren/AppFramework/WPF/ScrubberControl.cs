using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows and moves a position in time.
    /// </summary>
    public class ScrubberControl : Control
    {

    }
}
