using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A slider that tells whether its value is being changed by a thumb drag right now.
    /// </summary>
    public class SliderRangeBase : Slider
    {
        /// <summary>
        /// True from the start of a thumb drag until it ends.
        /// </summary>
        public bool IsValueChanging { get; private set; }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            IsValueChanging = true;
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            IsValueChanging = false;
        }
    }
}
