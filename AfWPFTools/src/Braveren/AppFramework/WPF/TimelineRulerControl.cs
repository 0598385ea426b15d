using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The time ruler above a timeline.
    /// </summary>
    public class TimelineRulerControl : Control
    {

    }
}
