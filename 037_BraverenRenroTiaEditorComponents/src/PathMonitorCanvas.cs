/*
 * Square drawing surface that hosts an axis graph at index 0 and the path line graph at index 1.
 * SetRange, SetData and GetRangeAndID reach these graphs by index, so the order the constructor
 * adds them in ties each call to the right graph. Apply raises PathMonitorApplyPathEvent with an
 * edited point list, and PathMonitor passes that list on to its own handler. StartDraw and EndDraw
 * hide and show the line graph while a curve is drawn.
 */
using Braveren.AppFramework.WPF;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class PathMonitorCanvas : DrawingCanvasBase, INotifyPropertyChanged
    {
        #region ----------Constructor And Destructor----------

        public PathMonitorCanvas()
        {
            // The axis goes first and the line second. Any graph added later, such as the curve
            // tool's temporary stroke, gets a higher index, so GetGraph(0) and GetGraph(1) are
            // unaffected.
            PathMonitorGraphAxis axisGraph = new PathMonitorGraphAxis(this);
            this.AddGraph(axisGraph);

            PathMonitorGraphLine graphLine = new PathMonitorGraphLine(this);
            this.AddGraph(graphLine);

            // If the resource is not a SolidColorBrush, as yields null and the background stays
            // empty.
            var bgBrush = System.Windows.Application.Current.Resources["Skin05_BackgroundColor_Base4"] as SolidColorBrush;
            this.Background = bgBrush;
        }

        /// <summary>
        /// Both overrides force a square: the smaller side wins, a NaN side copies the other, and
        /// if both sides are NaN the size becomes 200 by 200. An infinite constraint is not NaN; when
        /// MeasureOverride would return an infinite square, it returns 200 by 200 instead.
        /// </summary>
        protected override Size ArrangeOverride(Size constraint)
        {
            if (double.IsNaN(constraint.Width) && double.IsNaN(constraint.Height))
            {
                constraint.Width = constraint.Height = 200;
            }
            else if (double.IsNaN(constraint.Width))
            {
                constraint.Width = constraint.Height;
            }
            else if (double.IsNaN(constraint.Height))
            {
                constraint.Height = constraint.Width;
            }
            else
            {
                double size = Math.Min(constraint.Width, constraint.Height);
                constraint.Width = constraint.Height = size;
            }

            return constraint;
        }

        /// <summary>
        /// Example: 300 by infinity takes the smaller side, giving 300 by 300. NaN by infinity
        /// copies infinity to both sides, and the final check turns that into 200 by 200.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            if (double.IsNaN(constraint.Width) && double.IsNaN(constraint.Height))
            {
                constraint.Width = constraint.Height = 200;
            }
            else if (double.IsNaN(constraint.Width))
            {
                constraint.Width = constraint.Height;
            }
            else if (double.IsNaN(constraint.Height))
            {
                constraint.Height = constraint.Width;
            }
            else
            {
                double size = Math.Min(constraint.Width, constraint.Height);
                constraint.Width = constraint.Height = size;
            }

            if (double.IsInfinity(constraint.Width))
            {
                constraint.Width = constraint.Height = 200;
            }

            return constraint;
        }

        public void SetRange(double horMin, double horMax, AxisType horType, double verMin, double verMax, AxisType verType, double frameLength)
        {
            // With no graphs, or a graph of another type at index 0, the call does nothing.
            if (GraphCount > 0)
            {
                PathMonitorGraphAxis axis = this.GetGraph(0) as PathMonitorGraphAxis;
                if (axis != null)
                {
                    axis.SetRange(horMin, horMax, horType, verMin, verMax, verType, frameLength);
                }
            }
        }

        /// <summary>
        /// Reports the axis IDs and ranges held by the line graph; the curve tool reads them when a
        /// stroke starts. Without a line graph the defaults stand: both IDs -1 and both ranges -200
        /// to 200.
        /// </summary>
        public void GetRangeAndID(out int horID, out double horMin, out double horMax, out int verID, out double verMin, out double verMax)
        {
            horMin = -200.0;
            horMax = 200.0;
            horID = -1;

            verMin = -200.0;
            verMax = 200.0;
            verID = -1;

            if (GraphCount > 1)
            {
                PathMonitorGraphLine line = this.GetGraph(1) as PathMonitorGraphLine;
                if (line != null)
                {
                    line.GetRangeAndID(out horID, out horMin, out horMax, out verID, out verMin, out verMax);
                }
            }
        }

        public void SetData(PathPointCollection pointList, int horizontalID, int verticalID, double horMin, double horMax, double verMin, double verMax)
        {
            if (GraphCount > 1)
            {
                PathMonitorGraphLine line = this.GetGraph(1) as PathMonitorGraphLine;
                if (line != null)
                {
                    line.SetData(pointList, horizontalID, verticalID, horMin, horMax, verMin, verMax);
                }
            }
        }

        /// <summary>
        /// Raises the event only when something is subscribed; PathMonitor subscribes when it is
        /// loaded.
        /// </summary>
        public void Apply(PathPointCollection pointList)
        {
            if (PathMonitorApplyPathEvent != null)
            {
                PathMonitorApplyPathEvent(pointList);
            }
        }

        /// <summary>
        /// Hides the line graph at index 1 so only the stroke being drawn is visible; EndDraw shows
        /// it again.
        /// </summary>
        public void StartDraw()
        {
            if (GraphCount > 1)
            {
                PathMonitorGraphLine line = this.GetGraph(1) as PathMonitorGraphLine;
                if (line != null)
                {
                    line.IsHide = true;
                }
            }
        }

        public void EndDraw()
        {
            if (GraphCount > 1)
            {
                PathMonitorGraphLine line = this.GetGraph(1) as PathMonitorGraphLine;
                if (line != null)
                {
                    line.IsHide = false;
                }
            }
        }

        #endregion

        #region ----------Event and event handles----------

        public event PathMonitorApplyPathEventHandler PathMonitorApplyPathEvent;

        #region INotifyPropertyChanged成员 

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        public bool DisplayControlPoint
        {
            get { return (bool)GetValue(DisplayControlPointProperty); }
            set { SetValue(DisplayControlPointProperty, value); }
        }

        public static readonly DependencyProperty DisplayControlPointProperty =
            DependencyProperty.Register(
                "DisplayControlPoint", typeof(bool), typeof(PathMonitorCanvas),
                new PropertyMetadata(false)
            );
        #endregion
    }
}
