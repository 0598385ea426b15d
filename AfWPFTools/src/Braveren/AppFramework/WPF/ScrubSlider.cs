using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A slider for scrubbing through time.
    /// </summary>
    public class ScrubSlider : Slider
    {

    }
}
