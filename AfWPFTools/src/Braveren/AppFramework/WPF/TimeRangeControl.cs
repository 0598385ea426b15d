using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a range of time.
    /// </summary>
    public class TimeRangeControl : Control
    {

    }
}
