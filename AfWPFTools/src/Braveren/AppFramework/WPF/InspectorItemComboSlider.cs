using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An inspector entry with a value box and a slider.
    /// </summary>
    public class InspectorItemComboSlider : Control
    {

    }
}
