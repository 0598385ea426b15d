using System.Windows;
using System.Windows.Controls;


namespace Braveren.RenroTia.Editors.InlayEditor {
    /// <summary>
    /// A border that injects measure behaviour to size
    // a single child while trying to maintain an aspect ratio
    /// </summary>
    public class AspectRatioBorder : Border {

        private Size _inlaySize;
        public Size InlaySize {
            get { return _inlaySize; }
        }

        /// <summary>
        /// Width divided by height; 16:9 gives about 1.778 until SetAspectRatio is called.
        /// </summary>
        private double _aspectRatio = 16d / 9d;
        /// <summary>
        /// Callers must pass a nonzero heightRatio, or the ratio becomes infinite or NaN.
        /// </summary>
        public void SetAspectRatio(int widthRatio, int heightRatio) {
            _aspectRatio = (double)widthRatio / (double)heightRatio;
            // ugly: trigger layout refresh
            this.InvalidateArrange();
        }

        /// <summary>
        /// Fits the largest box of the aspect ratio into the available size. Example: 1000x400 at
        /// 16:9 has ratio 2.5, so width becomes 400*1.778 = about 711. When the height is infinite
        /// or zero, the height is derived from the width instead.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize) {
             double width = availableSize.Width;
            double height = availableSize.Height;
            double currentRatio = width / height;

            // if the currentRatio is greater than the desired ratio, we include the visual height calculation
            if(height > 0 && currentRatio > _aspectRatio) {
                // stretch to width
                width = _aspectRatio * height;
            } else {
                // stretch to height
                height = width / _aspectRatio;
            }

            _inlaySize = new Size(width, height);
            return _inlaySize;
        }

        /// <summary>
        /// Repeats the measure fit against the final size and arranges the child at the top left,
        /// so any leftover space lies right or below. Child must not be null.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize) {
            double width = finalSize.Width;
            double height = finalSize.Height;
            double currentRatio = width / height;

            // if the currentRatio is greater than the desired ratio, we include the visual height calculation
            if(height > 0 && currentRatio > _aspectRatio) {
                // stretch to width
                width = _aspectRatio * height;
            } else {
                // stretch to height
                height = width / _aspectRatio;
            }

            _inlaySize = new Size(width, height);

            this.Child.Arrange(new Rect(new Point(0, 0), _inlaySize));

            return _inlaySize;
        }
    }
}
