/*
 * Full-screen image window that takes focus once loaded, so Escape reaches its KeyDown handler
 * without a click first. The window closes on Escape, on the close button, or on a double-click
 * anywhere in it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for ImageFullScreenWindow.xaml
    /// </summary>

    public partial class ImageFullScreenWindow
    {
        public ImageFullScreenWindow()
        {
            this.InitializeComponent();
        }

        private void FullScreenWin_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }

        private void FullScreenWin_KeyDown(object sender, KeyEventArgs e)
        {
            // Every other key is ignored and left to the window's default handling.
            if (e.Key == Key.Escape)
                Close();
        }

        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void FullScreenWin_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
