/*
 * Code-behind for the path preview panel. The float button sets IsFloat on an IFloatView data
 * context. When the preview area resizes, the handler asks the PathPreviewView data context for a
 * fitted size and passes it to the drawing canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.CodeDom.Compiler;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for PathPreviewControl.xaml
    /// </summary>
    public partial class PathPreviewControl : UserControl
    {
        public PathPreviewControl()
        {
            InitializeComponent();
        }

        private void OnFloatButtonClick(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is IFloatView fv)
            {
                fv.IsFloat = true;
            }
        }

        private void PreviewContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is PathPreviewView view)
            {
                // This runs on every resize of the preview area, so the canvas content size keeps
                // following the player's aspect-fitted rectangle.
                view.GetFitPreviewSize(out double w, out double h);
                drawCanvas.ContentWidth = w;
                drawCanvas.ContentHeight = h;
            }
        }
    }
}
