/*
 * A pivot marker control whose two ellipse diameters follow the Radius dependency property.
 * Setting Radius calls OnRadiusChanged, which sets the small diameter to the radius and the big
 * one to twice that. Each diameter raises PropertyChanged so that bindings update.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for PivotItem.xaml
    /// </summary>
    public partial class PivotItem : UserControl, INotifyPropertyChanged
    {
        public PivotItem()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The diameters are plain CLR properties, so they notify through this event rather than
        /// through the dependency property system.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(PivotItem),
                new UIPropertyMetadata(new PropertyChangedCallback(OnRadiusChanged)));

        /// <summary>
        /// Static callback for any change to Radius. Objects that are not a PivotItem are ignored.
        /// </summary>
        public static void OnRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = d as PivotItem;
            if (o == null) return;
            o.RadiusChange();
        }

        private double _smallEllipseDiameter = 9;
        public double SmallEllipseDiameter
        {
            get { return _smallEllipseDiameter; }
            set
            {
                // Raises the event only when the value actually changes, so setting the same value
                // is silent.
                if (_smallEllipseDiameter != value)
                {
                    _smallEllipseDiameter = value;
                    OnPropertyChanged("SmallEllipseDiameter");
                }
            }
        }

        private double _bigEllipseDiameter = 18;
        public double BigEllipseDiameter
        {
            get { return _bigEllipseDiameter; }
            set
            {
                if (_bigEllipseDiameter != value)
                {
                    _bigEllipseDiameter = value;
                    OnPropertyChanged("BigEllipseDiameter");
                }
            }
        }

        /// <summary>
        /// Example: a Radius of 6 gives a small diameter of 6 and a big one of 12. The metadata
        /// gives no default, so Radius starts at 0 without firing the callback, and the diameters
        /// stay at 9 and 18 until Radius is set.
        /// </summary>
        private void RadiusChange()
        {
            SmallEllipseDiameter = Radius;
            BigEllipseDiameter = Radius * 2;
        }
    }
}
