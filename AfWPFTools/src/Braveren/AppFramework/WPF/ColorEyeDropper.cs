/*
 * Samples the colour of one pixel of its window's content while the left button is held on the
 * control. Pressing captures the mouse and enters Picking. Each move renders the window content to
 * a bitmap and copies the pixel under the cursor into CurrentColor. Releasing frees the capture
 * and enters Released. EyeDropperState is a plain property reported through PropertyChanged, while
 * CurrentColor is a dependency property and so can be bound.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Picks a colour: pressed, it follows the mouse over the window and takes the colour under
    /// it; released, it keeps the last one and tells so through EyeDropperState.
    /// </summary>
    public class ColorEyeDropper : Control, INotifyPropertyChanged
    {
        public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register(
            "CurrentColor", typeof(Color), typeof(ColorEyeDropper), new PropertyMetadata(Colors.Black));

        private ColorEyeDropperState _eyeDropperState;

        public event PropertyChangedEventHandler PropertyChanged;

        public Color CurrentColor
        {
            get { return (Color)GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        public ColorEyeDropperState EyeDropperState
        {
            get { return _eyeDropperState; }
            private set
            {
                // PropertyChanged is raised only on a real change of state.
                if (_eyeDropperState != value)
                {
                    _eyeDropperState = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("EyeDropperState"));
                    }
                }
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            EyeDropperState = ColorEyeDropperState.Picking;
            // Capturing keeps move and up events coming to this control while the pointer is over
            // the rest of the window.
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (EyeDropperState != ColorEyeDropperState.Picking)
            {
                return;
            }
            Window window = Window.GetWindow(this);
            FrameworkElement root = window != null ? window.Content as FrameworkElement : null;
            // The window's content is what gets sampled. Below one pixel in either direction no
            // bitmap can be made, so nothing is sampled.
            if (root == null || root.ActualWidth < 1 || root.ActualHeight < 1)
            {
                return;
            }
            Point point = e.GetPosition(root);
            if (point.X < 0 || point.Y < 0 || point.X >= root.ActualWidth || point.Y >= root.ActualHeight)
            {
                return;
            }
            // The whole content is rendered again on every move, at 96 DPI so that one unit of the
            // mouse position is one pixel of the bitmap.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)root.ActualWidth, (int)root.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(root);
            byte[] pixel = new byte[4];
            bitmap.CopyPixels(new Int32Rect((int)point.X, (int)point.Y, 1, 1), pixel, 4, 0);
            // Pbgra32 stores blue, green, red, alpha, so the bytes are read in reverse order and
            // alpha is dropped.
            CurrentColor = Color.FromRgb(pixel[2], pixel[1], pixel[0]);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
            EyeDropperState = ColorEyeDropperState.Released;
        }
    }
}
