using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The colour-grading viewer of ColorGradeView (its DataContext): it shows the view's inlay
    /// (the player picture) and lets the user pick a colour in it. While the view's white balance
    /// picker is on, a click takes the clicked pixel as the grey point and sets the view's
    /// WhiteBalanceValue to the pixel's colour offsets (CB, CR); while the HSL picker is on, a click
    /// only ends the pick (the HSL panel reads the colour through GetRGBFromSourceImg).
    /// </summary>
    public class ColorGradeControl : UserControl
    {
        private readonly ContentControl _inlayViewElement = new ContentControl();

        public ColorGradeControl()
        {
            Background = Brushes.Black;
            _inlayViewElement.SetBinding(ContentControl.ContentProperty, new Binding("InlayView.UIElement"));
            Content = _inlayViewElement;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        /// <summary>
        /// The window of the native player whose picture the inlay shows.
        /// </summary>
        public IntPtr InlayHwnd { get; set; }

        private ColorGradeView View
        {
            get { return DataContext as ColorGradeView; }
        }

        /// <summary>
        /// The colour (0xRRGGBB) of the pixel at x, y of the shown picture; false outside it.
        /// </summary>
        public bool GetRGBFromSource(double x, double y, ref int rgb)
        {
            int width = (int)ActualWidth;
            int height = (int)ActualHeight;
            if (width < 1 || height < 1 || x < 0 || y < 0 || x >= width || y >= height)
                return false;

            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(_inlayViewElement);
            byte[] pixel = new byte[4];
            bitmap.CopyPixels(new Int32Rect((int)x, (int)y, 1, 1), pixel, 4, 0);
            rgb = (pixel[2] << 16) | (pixel[1] << 8) | pixel[0];
            return true;
        }

        /// <summary>
        /// Draws the picture again after the video scope was switched or chosen.
        /// </summary>
        public void RenderVideoScope()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Starts the white balance pick: the next click on the picture sets the grey point.
        /// </summary>
        public void WhiteBalanceSelector()
        {
            Cursor = Cursors.Cross;
        }

        /// <summary>
        /// Starts the HSL colour pick: the next click on the picture ends it.
        /// </summary>
        public void HSLColorSelector()
        {
            Cursor = Cursors.Cross;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ColorGradeView view = View;
            if (view == null || !view.IsColorSelect)
                return;

            Point point = e.GetPosition(this);
            int rgb = 0;
            if (view.IsColorBasicWhiteBalance && view.WhiteBalanceValue != null && GetRGBFromSource(point.X, point.Y, ref rgb))
            {
                int r = (rgb >> 16) & 0xFF, g = (rgb >> 8) & 0xFF, b = rgb & 0xFF;
                // The colour offsets of the picked grey (ITU-R BT.601): a neutral pixel gives 0, 0.
                double luma = 0.299 * r + 0.587 * g + 0.114 * b;
                int cb = (int)Math.Round(0.564 * (b - luma));
                int cr = (int)Math.Round(0.713 * (r - luma));
                view.WhiteBalanceValue.Value.CBCR = new WhiteBalanceSelectorValue_CBCR(cb, cr);
            }

            view.IsColorBasicWhiteBalance = false;
            view.IsHSLAdjust = false;
            Cursor = null;
            e.Handled = true;
        }
    }
}
