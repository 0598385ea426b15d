using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An inspector entry with a slider.
    /// </summary>
    public class InspectorItemSliderOnly : Control
    {

    }
}
