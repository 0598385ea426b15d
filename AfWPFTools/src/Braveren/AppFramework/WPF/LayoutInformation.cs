using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Where an element added to an overlay panel sits: its margin and its alignment.
    /// </summary>
    public class LayoutInformation
    {
        public LayoutInformation(Thickness margin, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            Margin = margin;
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
        }

        public Thickness Margin { get; private set; }

        public HorizontalAlignment HorizontalAlignment { get; private set; }

        public VerticalAlignment VerticalAlignment { get; private set; }
    }
}
