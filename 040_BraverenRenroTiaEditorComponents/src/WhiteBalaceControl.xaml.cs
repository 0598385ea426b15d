/*
 * Provides the white balance editor. It consists of a square control whose background shows the
 * colour shift each point applies to white, the value types that store the CB and CR correction
 * and a rotation, the property wrapper that reports their changes, and a converter between
 * corrections and positions in the square. A CB or CR of -0.25 maps to 0 and +0.25 maps to 1, the
 * same range the background is painted over, so a point on the square sits over the tint it
 * produces. The eyedropper sets the correction that cancels the tint of a picked colour, and the
 * reset handlers set it back to zero.
 */
#region using

using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Markup;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows.Media.Effects;
using System.ComponentModel;
using Braveren.AppFramework.WPF.Controls.AudioControls;

#endregion

namespace Braveren.RenroTia.EditorComponents.Util

{
    /// <summary>
    /// Interaction logic for WhiteBalanceControl.xaml
    /// </summary>
    public partial class WhiteBalanceControl : UserControl, IComponentConnector
    {
        /// <summary>
        /// Built on first construction and then shared by every instance, since it depends on no
        /// instance state.
        /// </summary>
        private static ImageBrush _background = null;

        public WhiteBalanceControl()
        {
            InitializeComponent();

            if (_background == null)
            {
                CreateBackGround();
            }

            if (_background != null)
                Balance.Background = _background;

            EyeDropper.PropertyChanged += OnEyeDropperPropertyChanged;

        }

        private void CreateBackGround()
        {
            // 100 by 100 pixels at 4 bytes each, written blue, green, red, alpha to match Bgra32.
            byte[] data = new byte[100 * 100 * 4];
            uint ptr = 0;

            RGB rgb = new RGB(255, 255, 255);
            YUV yuv = ColorSpaceHelper.RGBtoYUV(rgb);

            YUV yuv2 = new YUV();
            // With the range -0.25 to 0.25, delta is 0.005, which gives 100 steps per axis; v
            // selects the row and u the column.
            double delta = (WhiteBalanceCBCRToPointConverter.vmax - WhiteBalanceCBCRToPointConverter.vmin) / 100;
            for (double v = WhiteBalanceCBCRToPointConverter.vmin; v < WhiteBalanceCBCRToPointConverter.vmax; v += delta)
            {
                for (double u = WhiteBalanceCBCRToPointConverter.vmin; u < WhiteBalanceCBCRToPointConverter.vmax; u += delta)
                {
                    // Chroma offsets are scaled by luma, the same form the eyedropper uses. For
                    // white with u at 0.1, U rises by 0.1 times Y.
                    yuv2.U = yuv.U + u * yuv.Y;
                    yuv2.V = yuv.V + v * yuv.Y;
                    yuv2.Y = yuv.Y;
                    rgb = ColorSpaceHelper.YUVtoRGB(yuv2);

                    data[ptr++] = (byte)rgb.Blue;
                    data[ptr++] = (byte)rgb.Green;
                    data[ptr++] = (byte)rgb.Red;
                    data[ptr++] = 255; // Alpha 
                }
            }
            WriteableBitmap output = new WriteableBitmap(100, 100, 96, 96, PixelFormats.Bgra32, null);
            // The stride is 100 pixels times 4 bytes per row.
            output.WritePixels(new Int32Rect(0, 0, 100, 100), data, 100 * 4, 0);

            _background = new ImageBrush(output);
        }


        private void OnBalanceDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WhiteBalanceValueProperty _value = this.DataContext as WhiteBalanceValueProperty;
            if (_value == null)
                return;

            // 0,0 is the neutral correction, drawn at the middle of the square.
            _value.Value.CBCR = new WhiteBalanceValue_CBCR(0, 0);
        }

        private void OnEyeDropperPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            WhiteBalanceValueProperty _value = this.DataContext as WhiteBalanceValueProperty;
            ColorEyeDropper eyedropper = sender as ColorEyeDropper;
            // Acts only once the eyedropper is released, and only when the control's data context
            // is a WhiteBalanceValueProperty.
            if (_value == null || eyedropper == null || eyedropper.EyeDropperState != ColorEyeDropperState.Released)
                return;

            // pick the color
            RGB center = new RGB(eyedropper.CurrentColor.R, eyedropper.CurrentColor.G, eyedropper.CurrentColor.B);

            // compute the complementary color
            YUV center_yuv = ColorSpaceHelper.RGBtoYUV(center);
            double cbo = 0;
            double cro = 0;

            // Black has no luma to divide by, so picking it resets the correction to zero.
            if (center_yuv.Y != 0)
            {
                // Removes the correction already in force from the picked colour's chroma, so the
                // new offsets replace it instead of adding to it.
                YUV complementary = new YUV(center_yuv.Y, center_yuv.U - _value.Value.CB * center_yuv.Y, center_yuv.V - _value.Value.CR * center_yuv.Y);

                // The correction that cancels the remaining tint is the negated chroma per unit of
                // luma, clamped to the square's range. For example, Y 0.5, U 0.05 and a current CB
                // of 0 give cbo -0.1.
                cbo = -complementary.U / complementary.Y;
                cbo = (cbo < WhiteBalanceCBCRToPointConverter.vmin) ? WhiteBalanceCBCRToPointConverter.vmin : ((cbo > WhiteBalanceCBCRToPointConverter.vmax) ? WhiteBalanceCBCRToPointConverter.vmax : cbo);

                cro = -complementary.V / complementary.Y;
                cro = (cro < WhiteBalanceCBCRToPointConverter.vmin) ? WhiteBalanceCBCRToPointConverter.vmin : ((cro > WhiteBalanceCBCRToPointConverter.vmax) ? WhiteBalanceCBCRToPointConverter.vmax : cro);
            }
            _value.Value.CBCR = new WhiteBalanceValue_CBCR(cbo, cro);
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            WhiteBalanceValueProperty _value = this.DataContext as WhiteBalanceValueProperty;
            _value.Value.CBCR = new WhiteBalanceValue_CBCR(0, 0);
        }

    }



    /// <summary>
    /// White Balance : CBCR value
    /// </summary>

    public class WhiteBalanceValue_CBCR
    {
        private double _cb;
        private double _cr;

        public WhiteBalanceValue_CBCR(double cb, double cr)
        {
            // Each component is clamped to -1..1, and the control's own range of -0.25..0.25 lies
            // inside that.
            _cb = Math.Max(-1, Math.Min(1, cb));
            _cr = Math.Max(-1, Math.Min(1, cr));
        }

        public double CB { get { return _cb; } }
        public double CR { get { return _cr; } }
    }

    public class WhiteBalanceValue : System.ComponentModel.INotifyPropertyChanged
    {
        private WhiteBalanceValue_CBCR _cbcr;
        private double _rot;

        public WhiteBalanceValue(double cb, double cr, double rot)
        {
            _cbcr = new WhiteBalanceValue_CBCR(cb, cr);
            _rot = rot;
        }

        public double CB { get { return _cbcr.CB; } }
        public double CR { get { return _cbcr.CR; } }

        public double Rotation
        {
            get { return _rot; }
            set
            {
                if (_rot != value)
                {
                    _rot = value;
                    this.OnPropertyChanged("Rotation");
                }
            }
        }

        public WhiteBalanceValue_CBCR CBCR
        {
            get { return _cbcr; }
            set
            {
                // A null value, or one with the same CB and CR, is ignored and raises no event;
                // Rotation plays no part here.
                if (value != null && (_cbcr.CR != value.CR || _cbcr.CB != value.CB))
                {
                    _cbcr = value;
                    this.OnPropertyChanged("CBCR");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
        }
    }

    public class WhiteBalanceValueProperty : ValueProperty<WhiteBalanceValue>
    {

        protected override bool Equal(WhiteBalanceValue v1, WhiteBalanceValue v2)
        {
            // Two nulls are equal; otherwise CB, CR and Rotation must all match.
            if (v1 == null && v2 == null)
                return true;
            if (v1 == null || v2 == null)
                return false;
            return (v1.CB == v2.CB && v1.CR == v2.CR
            && v1.Rotation == v2.Rotation);
        }

        public WhiteBalanceValueProperty(string id, string name, string hint,
                                  WhiteBalanceValue value)
        {
            CustomizedControlType = "WhiteBalance";
            this.Name = name;
            this.Hint = hint;
            this.ID = id;
            this.Value = value;

            this.Value.PropertyChanged += OnValueChanged;
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes from the object currently held as Value are forwarded to OnChange,
            // under the inner property's name.
            if (sender == this.Value)
                this.OnChange(this, e.PropertyName);
        }
    }

    [ValueConversion(typeof(WhiteBalanceValue_CBCR), typeof(System.Windows.Point))]
    internal class WhiteBalanceCBCRToPointConverter : IValueConverter
    {
        private static double shift = 1;
        private static double map = 2;
        public static double vmin = -0.25;
        public static double vmax = 0.25;


        /// <summary>
        /// Replaces the field initial values: for the -0.25..0.25 range, shift becomes 0.25 and map
        /// becomes 0.5.
        /// </summary>
        static WhiteBalanceCBCRToPointConverter()
        {
            double imin = 0; // want range 0
            double imax = 1; // want range 1

            shift = imin - vmin;
            map = (vmax - vmin) / (imax - imin);

        }

        public object Convert(object value,
                 Type targetType, object parameter,
                 System.Globalization.CultureInfo culture)
        {
            WhiteBalanceValue_CBCR val = value as WhiteBalanceValue_CBCR;
            if (val == null)
                return new Point(0, 0);

            // A CB of -0.25 gives 0, 0 gives 0.5 and 0.25 gives 1. A null value yields the point
            // 0,0, which is the lower corner, not the neutral centre.
            return new Point((val.CB + shift) / map, (val.CR + shift) / map);
        }

        public object ConvertBack(object value,
                 Type targetType, object parameter,
                 System.Globalization.CultureInfo culture)
        {
            Point val = (Point)value;
            // The inverse of Convert: X 1 gives 1 × 0.5 − 0.25 = 0.25. Results then pass through
            // the constructor's -1..1 clamp.
            return new WhiteBalanceValue_CBCR(val.X * map - shift, val.Y * map - shift);
        }
    }

}
