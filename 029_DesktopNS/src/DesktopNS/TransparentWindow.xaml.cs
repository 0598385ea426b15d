/*
 * Borderless window the user drags with the left mouse button and closes with its close button.
 * Pressing records the grab point and captures the mouse, moving shifts the window by how far the
 * cursor left that point, and releasing ends the drag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for TransparentWindow.xaml
    /// </summary>
    public partial class TransparentWindow : System.Windows.Window
    {
        private bool _dragging;
        private System.Windows.Point _mousePoint;

        public TransparentWindow()
        {
            InitializeComponent();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _mousePoint = e.GetPosition(this);
            _dragging = true;
            // Capturing keeps move events coming when the cursor leaves the window during a fast
            // drag.
            this.CaptureMouse();
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                System.Windows.Point mousePoint = e.GetPosition(this);
                // Positions are window-relative, so moving by the difference puts the grab point
                // back under the cursor; grabbed at (10,10) with the mouse now at (15,12), the
                // window moves 5 right and 2 down.
                this.Left += mousePoint.X - _mousePoint.X;
                this.Top += mousePoint.Y - _mousePoint.Y;
                e.Handled = true;
            }
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _dragging = false;
            this.ReleaseMouseCapture();
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
