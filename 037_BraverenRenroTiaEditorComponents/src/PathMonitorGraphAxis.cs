/*
 * Draws a pair of axes and their end labels over a graph canvas. SetRange stores the horizontal
 * and vertical value ranges, their display types and a frame length, then asks for a redraw. Draw
 * finds where the value zero falls on each range and draws a line there, flipping the vertical
 * position so larger values sit higher. It then labels the ends and the origin through
 * GetDisplayText and DisplayText. The font family and text brush are looked up once from
 * application resources and cached in static fields shared by every instance.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Runtime.InteropServices;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    [ComVisible(false)]
    class PathMonitorGraphAxis : GraphBase
    {
        private double _horMin;
        private double _horMax;
        private AxisType _horType;

        private double _verMin;
        private double _verMax;
        private AxisType _verType;
        
        /// <summary>
        /// Seconds per frame, used only by Time labels to turn the fractional second into a frame
        /// number. It must be nonzero, because Convert.ToInt32 throws OverflowException on the
        /// infinite or NaN quotient.
        /// </summary>
        private double _frameLength;

        /// <summary>
        /// Canvas whose ActualWidth and ActualHeight give the pixel size that every coordinate is
        /// scaled to.
        /// </summary>
        private DrawingCanvasBase _parentDrawingCanvas;

        public PathMonitorGraphAxis(DrawingCanvasBase parent)
        {
            _parentDrawingCanvas = parent;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return null;
        }

        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            return new BraverenDrawHitResultStruct();
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            RefreshDrawing();
        }

        private static Brush _brush;
        private static FontFamily _fontFamily;
        private static FontStyle _fontStyle;
        private static FontWeight _fontWeight;

        private static FontFamily FontFamily
        {
            get
            {
                // Resolved lazily on first use, so an application resource with this key must
                // exist by the first draw; FindResource throws if it is missing.
                if (_fontFamily == null)
                {
                    _fontFamily = (FontFamily)System.Windows.Application.Current.FindResource("Skin02_Default_FontFamily");
                }
                return _fontFamily;
            }
        }
        private static FontStyle FontStyle
        {
            get
            {
                return _fontStyle;
            }
        }
        private static FontWeight FontWeight
        {
            get
            {
                return _fontWeight;
            }
        }
        private static Brush Brush
        {
            get
            {
                if (_brush == null)
                {
                    _brush = (SolidColorBrush)System.Windows.Application.Current.FindResource("Skin05_TextColor_Normal");
                }
                return _brush;
            }
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn unless each range is non-empty and contains zero, because the axes
            // are drawn where the value zero falls. A zero-sized canvas leaves nothing to draw on.
            if (_verMin == _verMax || _verMin > 0.0 || _verMax < 0.0 || _parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
            {
                return;
            }
            if (_horMin == _horMax || _horMin > 0.0 || _horMax < 0.0 || _parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
            {
                return;
            }
            
            Pen linePen = new Pen(_clickBrush, 1.0);

            // Zero's share of the range, times the height, then flipped. With range -10..30 and
            // height 200, -(-10)/40*200 = 50, and RevertVerValue gives 150, so the horizontal axis
            // sits 50 pixels above the bottom.
            double verY = -_verMin / (_verMax - _verMin) * _parentDrawingCanvas.ActualHeight;
            verY = RevertVerValue(verY);

            drawingContext.DrawLine(linePen, new Point(0, verY), new Point(_parentDrawingCanvas.ActualWidth, verY));

            // Same mapping without a flip; with range 0..100 the vertical axis sits at x = 0.
            double horX = -_horMin / (_horMax - _horMin) * _parentDrawingCanvas.ActualWidth;
            drawingContext.DrawLine(linePen, new Point(horX, 0), new Point(horX, _parentDrawingCanvas.ActualHeight));

            string verMaxText = GetDisplayText(_verMax, _verType);
            string verMinText = GetDisplayText(_verMin, _verType);
            string verZeroText = GetDisplayText(0.0, _verType);
            string horMinText = GetDisplayText(_horMin, _horType);
            string horMaxText = GetDisplayText(_horMax, _horType);

            DisplayText(verMaxText, new Point(horX, 0), drawingContext);
            DisplayText(verMinText, new Point(horX, _parentDrawingCanvas.ActualHeight), drawingContext);
            DisplayText(verZeroText, new Point(horX, verY), drawingContext);
            DisplayText(horMinText, new Point(0, verY), drawingContext);
            DisplayText(horMaxText, new Point(_parentDrawingCanvas.ActualWidth, verY), drawingContext);
        }

        void DisplayText(string str, Point pt, DrawingContext drawingContext)
        {
            FormattedText ft = new FormattedText(str, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(FontFamily,FontStyle,FontWeight,System.Windows.FontStretches.Normal) , 14, Brush);
            // A label that would run past the right edge is shifted left by its own width, so the
            // maximum label on the right ends at the edge.
            if (_parentDrawingCanvas.ActualWidth - pt.X < ft.Width)
            {
                pt.X -= ft.Width;
            }
            // Labels are raised to sit above their anchor point when there is room; the top label
            // at y = 0 has none and is drawn below it.
            if (pt.Y >= ft.Height)
            {
                pt.Y -= ft.Height;
            }
            drawingContext.DrawText(ft, pt);
        }

        private string GetDisplayText(double v, AxisType type)
        {
            switch(type)
            {
                case AxisType.Number:
                    return v.ToString();
                // Splits seconds into whole and fractional parts. With v = 3725.5 and a frame
                // length of 1/30, the fraction rounds to frame 15 and the text is 01:02:05.15.
                case AxisType.Time:
                    double i = Math.Truncate(v);
                    double d = v - i;
                    int frame = Convert.ToInt32(d / _frameLength);
                    int tmp = Convert.ToInt32(i);
                    return string.Format("{0:D02}:{1:D02}:{2:D02}.{3}", tmp / 3600, (tmp % 3600) / 60, tmp % 60, frame);
                // Any other axis type yields an empty label.
                default:
                    break;
            }
            return string.Empty;
        }

        private double RevertVerValue(double v)
        {
            return _parentDrawingCanvas.ActualHeight - v;
        }

        public void SetRange(double horMin, double horMax, AxisType horType, double verMin, double verMax, AxisType verType, double frameLength)
        {
            _horMin = horMin;
            _horMax = horMax;
            _horType = horType;

            _verMin = verMin;
            _verMax = verMax;
            _verType = verType;

            _frameLength = frameLength;
            RefreshDrawing();
        }

    }
}
