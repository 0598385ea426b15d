/*
 * Draws a blueprint-style guide grid behind the canvas's children each time WPF renders it.
 * OnRender hands its DrawingContext to RefreshDrawing. RefreshDrawing reads the current actual
 * size and spaces lines one twentieth of the width apart. It walks outward from the centre in four
 * passes (left, right, up, down), so a line always passes through the centre. Every fifth line
 * counted from the centre takes the brighter pen, and two diagonals finish the pattern.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace MontageTemplateEditor
{
    public class GridCanvas : Canvas
    {
        protected override void OnRender(DrawingContext dc)
        {
            RefreshDrawing(dc);
        }

        public void RefreshDrawing(DrawingContext dc)
        {
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(120, 185, 255, 255)),1.0);
            Pen blueprintPen = new Pen(new SolidColorBrush(Color.FromArgb(175, 0, 255, 255)), 1.0);

         
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            
            // Returns early on zero size: with width 0 the step would be 0 and the loops below
            // would never end.
            if (width==0 || height==0)
            {
                return;
            }

            double _xFrameWidth = width / 20f;
            // The row spacing is also taken from the width, so the cells are square; a width of
            // 400 gives a step of 20 in both directions.
            double _yFrameHeight = width / 20f;



            Point p1 = new Point();
            Point p2 = new Point();
            double _xFrameValue = width / 2;
            //from the centre to x=0
            int idx = 0;
            while (_xFrameValue >= 0)
            {
                p1.X = _xFrameValue;
                p1.Y = 0;
                p2.X = _xFrameValue;
                p2.Y = height;
                // idx 0 is the centre line, so with width 400 the bright lines fall at x = 200,
                // 100 and 0. The next loop also starts at idx 0 and draws the centre line a second
                // time.
                Pen p = (idx % 5 == 0) ? blueprintPen : pen;  
                dc.DrawLine(p, p1, p2);
                _xFrameValue -= _xFrameWidth;
                idx++;
            }
            //from the centre to x=width
            _xFrameValue = width / 2;         
            idx = 0;
            while (_xFrameValue <= width)
            {
                p1.X = _xFrameValue;
                p1.Y = 0;
                p2.X = _xFrameValue;
                p2.Y = height;
                Pen p = (idx % 5 == 0) ? blueprintPen : pen;
                dc.DrawLine(p, p1, p2);
                _xFrameValue += _xFrameWidth;
                idx++;
            }

            double _yFrameValue = height / 2;

            //from the centre to y=0
            idx = 0;
            while (_yFrameValue >= 0)
            {
                p1.X = 0;
                p1.Y = _yFrameValue;
                p2.X = width;
                p2.Y = _yFrameValue;
                Pen p = (idx % 5 == 0) ? blueprintPen : pen;
                dc.DrawLine(p, p1, p2);
                _yFrameValue -= _yFrameHeight;
                idx++;
            }
            //from the centre to y=height
            _yFrameValue = height / 2;
            idx = 0;
            while (_yFrameValue <= height)
            {
                p1.X = 0;
                p1.Y = _yFrameValue;
                p2.X = width;
                p2.Y = _yFrameValue;
                Pen p = (idx % 5 == 0) ? blueprintPen : pen;
                dc.DrawLine(p, p1, p2);
                _yFrameValue += _yFrameHeight;
                idx++;
            }
                



            // Corner-to-corner diagonals in the faint pen, crossing at the centre.
            dc.DrawLine(pen, new Point(0, 0), new Point(width, height));
            dc.DrawLine(pen, new Point(0, height), new Point(width, 0));
                                     

        }














    }
}
