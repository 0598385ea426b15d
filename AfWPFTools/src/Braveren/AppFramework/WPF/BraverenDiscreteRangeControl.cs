using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A slider that stops at whole steps.
    /// </summary>
    public class BraverenDiscreteRangeControl : Slider
    {
        public BraverenDiscreteRangeControl()
        {
            IsSnapToTickEnabled = true;
            TickFrequency = 1.0;
        }
    }
}
