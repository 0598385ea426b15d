/*
 * Code-behind for the seamless transition panel, which has source and destination thumbs on a
 * canvas. The thumbs are re-placed when the canvas loads and every time it resizes. A grid resize
 * reports the height of the enclosing TabControl's header panel to the SeamlessTransitionView.
 * RefreshUnDragArea shows a marker over the overlap of the two thumbs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for SeamlessTransitionControl.xaml
    /// </summary>
    public partial class SeamlessTransitionControl : UserControl
    {
        public SeamlessTransitionControl()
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

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Both thumbs recompute their placement from the new canvas size. Loaded does the same
            // so the thumbs are placed before any resize happens.
            this.srcThumb.ResetPlace();
            this.dstThumb.ResetPlace();
        }

        private void canvas_Loaded(object sender, RoutedEventArgs e)
        {
            this.srcThumb.ResetPlace();
            this.dstThumb.ResetPlace();
        }

        private void GridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;

            if (this.DataContext is SeamlessTransitionView view)
            {
                // Reports a height only when the control sits inside a TabControl whose template
                // has a part named "HeaderPanel" that is a TabPanel. Otherwise nothing is set.
                var tab = VisualTree.FindParent<TabControl>(this);
                if (tab != null)
                {
                    if (tab.Template.FindName("HeaderPanel", tab) is TabPanel tabPanel)
                    {
                        view.TabPanelHeight = (tabPanel).ActualHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Each rectangle is built from the attached Left, Top, Right and Bottom values, so all
        /// four must be set on both thumbs. Example: horizontal spans 0..100 and 60..160 intersect
        /// to 60..100, which is 40 wide. With no overlap, Intersect gives an empty rect and the
        /// marker is collapsed.
        /// </summary>
        public void RefreshUnDragArea()
        {
            // Specify areas that cannot be dragged
            Rect srcArea = new Rect(Canvas.GetLeft(srcThumb), Canvas.GetTop(srcThumb), Canvas.GetRight(srcThumb) - Canvas.GetLeft(srcThumb), Canvas.GetBottom(srcThumb) - Canvas.GetTop(srcThumb));
            Rect dstArea = new Rect(Canvas.GetLeft(dstThumb), Canvas.GetTop(dstThumb), Canvas.GetRight(dstThumb) - Canvas.GetLeft(dstThumb), Canvas.GetBottom(dstThumb) - Canvas.GetTop(dstThumb));
            srcArea.Intersect(dstArea);
            if (srcArea.IsEmpty)
            {
                unDragArea.Visibility = Visibility.Collapsed;
                return;
            }

            unDragArea.Visibility = Visibility.Visible;
            unDragArea.Width = srcArea.Width;
            unDragArea.Height = srcArea.Height;
            Canvas.SetLeft(unDragArea, srcArea.Left);
            Canvas.SetTop(unDragArea, srcArea.Top);
            Canvas.SetRight(unDragArea, srcArea.Right);
            Canvas.SetBottom(unDragArea, srcArea.Bottom);
        }

    }
}
