using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows what is dragged: pictures of the dragged elements, stacked with an offset. A live
    /// picture follows the element; otherwise the element is pictured once.
    /// </summary>
    public class DragFeedbackControl : Grid
    {
        /// <summary>
        /// How many elements a stacked drag feedback should show at most.
        /// </summary>
        public const int PreferredMaximumNumberOfUIElements = 5;

        public DragFeedbackControl(UIElement element)
            : this(element, true)
        {
        }

        public DragFeedbackControl(UIElement element, bool live)
            : this(new UIElement[] { element }, 0, live)
        {
        }

        /// <summary>Pictures of the elements, each taken once.</summary>
        public DragFeedbackControl(IList<UIElement> elements, int offset)
            : this(elements, offset, false)
        {
        }

        public DragFeedbackControl(IList<UIElement> elements, int offset, bool live)
        {
            IsHitTestVisible = false;
            for (int i = 0; i < elements.Count; i++)
            {
                UIElement element = elements[i];
                if (element == null)
                {
                    continue;
                }
                Size size = element.RenderSize;
                Rectangle picture = new Rectangle();
                picture.Width = size.Width;
                picture.Height = size.Height;
                picture.HorizontalAlignment = HorizontalAlignment.Left;
                picture.VerticalAlignment = VerticalAlignment.Top;
                picture.Margin = new Thickness(i * offset, i * offset, 0, 0);
                picture.Fill = live ? (Brush)new VisualBrush(element) : Snapshot(element, size);
                Children.Add(picture);
            }
        }

        private static Brush Snapshot(UIElement element, Size size)
        {
            if (size.Width < 1 || size.Height < 1)
            {
                return Brushes.Transparent;
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            return new ImageBrush(bitmap);
        }
    }
}
