using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows where a drop would land, styled by the drop target's DropFeedbackStyle. TopLeft is the
    /// feedback's offset from the element it is shown over; the content of its style sets it.
    /// </summary>
    public class DropFeedbackControl : ContentControl
    {
        public static readonly DependencyProperty TopLeftProperty = DependencyProperty.Register(
            "TopLeft", typeof(Point), typeof(DropFeedbackControl), new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public DropFeedbackControl()
        {
            IsHitTestVisible = false;
        }

        public Point TopLeft
        {
            get { return (Point)GetValue(TopLeftProperty); }
            set { SetValue(TopLeftProperty, value); }
        }
    }
}
