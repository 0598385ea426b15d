using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's slider.
    /// </summary>
    public class BraverenSlider : Slider
    {
        public static readonly DependencyProperty AutoToolTipContentProperty = DependencyProperty.Register(
            "AutoToolTipContent", typeof(object), typeof(BraverenSlider), new PropertyMetadata(null));

        /// <summary>
        /// Shown in the tool tip while the thumb is dragged.
        /// </summary>
        public object AutoToolTipContent
        {
            get { return GetValue(AutoToolTipContentProperty); }
            set { SetValue(AutoToolTipContentProperty, value); }
        }

    }
}
