using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// An element that streches to fill all available width and height
    /// </summary>
    public class StretchElement : FrameworkElement
    {
        /// <summary>
        /// Measures a framework element with a certain available size
        /// </summary>
        /// <param name="availableSize">ConstraintSize</param>
        /// <returns>The constrained size</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The element claims all the space offered, so it must sit where that space is finite;
            // WPF rejects an infinite size from measure.
            return availableSize;
        }
    }
}
