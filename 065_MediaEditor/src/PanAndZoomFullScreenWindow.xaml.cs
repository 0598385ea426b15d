/*
 * Full-screen preview window that closes on Escape or on its close button and keeps the element
 * named Preview as wide as the window. It takes focus when loaded so that key presses reach its
 * KeyDown handler.
 */
namespace MediaEditor
{
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Input;
    using System.Windows.Controls;
    
    
    public partial class PanAndZoomFullScreenWindow : System.Windows.Window
    {
        public PanAndZoomFullScreenWindow()
        {
            this.InitializeComponent();
        }

        private void FullScreenWin_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }

        private void FullScreenWin_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                Close();
        }

        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void FullScreenWin_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the width is copied to Preview. A height-only change leaves Preview's width as
            // it was.
            if (e.WidthChanged)
            {
                this.Preview.Width = e.NewSize.Width;
            }
        }
    }
}
