using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Lets the user pick a colour or a gradient; its apply button raises ApplyButtonClick.
    /// </summary>
    public class BraverenColorPicker : Control, INotifyPropertyChanged
    {
        private bool _isGradientMode;

        public event RoutedEventHandler ApplyButtonClick;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsGradientMode
        {
            get { return _isGradientMode; }
            set
            {
                if (_isGradientMode != value)
                {
                    _isGradientMode = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("IsGradientMode"));
                    }
                }
            }
        }

        /// <summary>
        /// The picked colour or gradient.
        /// </summary>
        public Brush CurrentColorPickerBrush { get; set; }

        /// <summary>
        /// The angle of the picked gradient, in degrees.
        /// </summary>
        public double GradientAngleProperty { get; set; }

        protected void OnApplyButtonClick()
        {
            if (ApplyButtonClick != null)
            {
                ApplyButtonClick(this, new RoutedEventArgs());
            }
        }
    }
}
