using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An image that, with IsDpiIndependent, takes a bitmap's natural size from its pixels (one
    /// unit a pixel) instead of from its resolution, then stretches it as Stretch and
    /// StretchDirection say.
    /// </summary>
    public class BraverenImage : Image
    {
        public static readonly DependencyProperty IsDpiIndependentProperty = DependencyProperty.Register(
            "IsDpiIndependent", typeof(bool), typeof(BraverenImage),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public bool IsDpiIndependent
        {
            get { return (bool)GetValue(IsDpiIndependentProperty); }
            set { SetValue(IsDpiIndependentProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            BitmapSource bitmap = Source as BitmapSource;
            if (!IsDpiIndependent || bitmap == null)
            {
                return base.MeasureOverride(constraint);
            }
            return Fit(new Size(bitmap.PixelWidth, bitmap.PixelHeight), constraint);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            BitmapSource bitmap = Source as BitmapSource;
            if (!IsDpiIndependent || bitmap == null)
            {
                return base.ArrangeOverride(arrangeSize);
            }
            return Fit(new Size(bitmap.PixelWidth, bitmap.PixelHeight), arrangeSize);
        }

        /// <summary>
        /// The natural size scaled into the available one: Uniform by the smaller factor,
        /// UniformToFill by the larger, Fill by each; DownOnly never grows it, UpOnly never
        /// shrinks it. An infinite side does not limit the scale.
        /// </summary>
        private Size Fit(Size natural, Size available)
        {
            double scaleX = 1.0;
            double scaleY = 1.0;
            bool widthFree = double.IsPositiveInfinity(available.Width);
            bool heightFree = double.IsPositiveInfinity(available.Height);
            if (Stretch != Stretch.None && natural.Width > 0 && natural.Height > 0 && !(widthFree && heightFree))
            {
                scaleX = available.Width / natural.Width;
                scaleY = available.Height / natural.Height;
                if (widthFree)
                {
                    scaleX = scaleY;
                }
                else if (heightFree)
                {
                    scaleY = scaleX;
                }
                else if (Stretch == Stretch.Uniform)
                {
                    scaleX = scaleY = Math.Min(scaleX, scaleY);
                }
                else if (Stretch == Stretch.UniformToFill)
                {
                    scaleX = scaleY = Math.Max(scaleX, scaleY);
                }
                if (StretchDirection == StretchDirection.DownOnly)
                {
                    scaleX = Math.Min(1.0, scaleX);
                    scaleY = Math.Min(1.0, scaleY);
                }
                else if (StretchDirection == StretchDirection.UpOnly)
                {
                    scaleX = Math.Max(1.0, scaleX);
                    scaleY = Math.Max(1.0, scaleY);
                }
            }
            return new Size(natural.Width * scaleX, natural.Height * scaleY);
        }
    }
}
