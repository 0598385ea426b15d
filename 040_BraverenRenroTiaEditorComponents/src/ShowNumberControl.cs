/*
 * Draws one integer in 50-unit white Segoe UI text, centered on the control; setting IShowNumber
 * to a different value asks for a redraw, and setting the same value does nothing.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Util
{
    class ShowNumberControl : UserControl
    {
        /// <summary>
        /// Starts at 0, so 0 is drawn until IShowNumber is set.
        /// </summary>
        private int _iShowNumber = 0;

        protected override void OnRender(DrawingContext drawingContext)
        {
            FormattedText text = new FormattedText(_iShowNumber.ToString(),
                                                   System.Globalization.CultureInfo.CurrentCulture,
                                                   System.Windows.FlowDirection.LeftToRight,
                                                   new Typeface("Segoe UI"),
                                                   50, new SolidColorBrush(System.Windows.Media.Colors.White));

            // 文字位置
            Point stringPoint = new Point(ActualWidth / 2, ActualHeight / 2);
            // Subtracting half of the measured text size puts the text's center, not its top-left
            // corner, at the control's center.
            drawingContext.DrawText(text, new Point(stringPoint.X - (text.Width / 2), stringPoint.Y - (text.Height / 2)));
        }

        public int IShowNumber
        {
            get { return _iShowNumber; }
            set
            {
                if (_iShowNumber != value)
                {
                    _iShowNumber = value;
                    InvalidateVisual();
                }
            }
        }
    }
}
