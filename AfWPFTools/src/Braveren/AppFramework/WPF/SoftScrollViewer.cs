using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's scroll viewer.
    /// </summary>
    public class SoftScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Set while the content is being zoomed.
        /// </summary>
        public bool IsZooming { get; set; }

        /// <summary>
        /// Scrolls at once, not animated.
        /// </summary>
        public void ScrollToVerticalOffsetHard(double offset)
        {
            ScrollToVerticalOffset(offset);
        }

        public void ScrollToHorizontalOffsetHard(double offset)
        {
            ScrollToHorizontalOffset(offset);
        }

    }
}
