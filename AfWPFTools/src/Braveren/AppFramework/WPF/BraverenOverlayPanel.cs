using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A panel whose children lie over each other.
    /// </summary>
    public class BraverenOverlayPanel : Grid
    {
        /// <summary>
        /// Lays the element over the others, placed by the layout's margin and alignment; an
        /// element already in the panel is only placed anew.
        /// </summary>
        public void AddOverlayElement(UIElement element, LayoutInformation layout)
        {
            if (element == null)
            {
                return;
            }
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && layout != null)
            {
                frameworkElement.Margin = layout.Margin;
                frameworkElement.HorizontalAlignment = layout.HorizontalAlignment;
                frameworkElement.VerticalAlignment = layout.VerticalAlignment;
            }
            if (!Children.Contains(element))
            {
                Children.Add(element);
            }
        }

        public void RemoveOverlayElement(UIElement element)
        {
            Children.Remove(element);
        }
    }
}
