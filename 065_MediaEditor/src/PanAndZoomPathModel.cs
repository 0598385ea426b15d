/*
 * Builds two WPF geometries that show a pan-and-zoom path on the preview: one small circle per key
 * position, and an open curve through them with an arrowhead at its end. The curve is sampled from
 * interpolated zoom and position values. Init links this object to a parent model and subscribes
 * to the parent's calculator. Each change from that calculator, once it is initialized, rebuilds
 * both geometries through SetProperty, which raises KeysGeo and CurveGeo notifications for bound
 * views. CalcPoint maps every sample from picture coordinates into display coordinates using the
 * calculator's content rectangle and zoom factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Braveren.TaltaNia;
using System.ComponentModel;
using Braveren.RenroTia.EditorComponents.Util;


namespace MediaEditor
{
    public class PanAndZoomPathModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by Init. Every other member reads through it, so Init must run before SetProperty or
        /// any calculator change.
        /// </summary>
        private PanAndZoomModel _parentModel;

        private Brush _ActiveBrush = Brushes.White;


        private Geometry _keysgeo;
        private Geometry _curvegeo;

        /// <summary>
        /// Radius in display units, used for both axes of each key-position circle.
        /// </summary>
        private readonly double er = 3;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propname)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }

        /// <summary>
        /// Stores the parent, subscribes OnPnZChanged to the parent's calculator, and replaces the
        /// default White brush.
        /// </summary>
        public void Init(PanAndZoomModel parentModel,Brush activebrush)
        {
            _parentModel = parentModel;
            _parentModel.M_PanZoomModel.PnZCal.PropertyChanged += OnPnZChanged;
            this._ActiveBrush = activebrush;
        }

        public Brush ActiveBrush
        {
            get { return this._ActiveBrush; }
            // The setter raises no PropertyChanged, so bindings see a new brush only when they
            // read the property again.
            set 
            {
                this._ActiveBrush = value; 
            }
        }
    
        private void OnPnZChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the calculator triggers a full rebuild, but only after it
            // reports IsInitialized, because CalcPoint reads its ContentRect and ZoomFactor.
            if ((null != _parentModel.M_PanZoomModel.PnZCal) && _parentModel.M_PanZoomModel.PnZCal.IsInitialized)
            {
                this.SetProperty(_parentModel.CurrentFormatterProperty);
            }
        }

        /// <summary>
        /// Convert the center point in the original picture coordinate to the presenting coordinate
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <returns></returns>
        private Point CalcPoint(double zoom, double X, double Y)
        {
            var pzc = _parentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;
            Size pictureSizeAfterZoom = _parentModel.ZoomToSize(zoom);
            pictureSizeAfterZoom.Width *= pzc.ZoomFactor;
            pictureSizeAfterZoom.Height *= pzc.ZoomFactor;
            // The shift from XYToShift is scaled by ZoomFactor and applied to the center of
            // ContentRect, X subtracted and Y added. With ContentRect 200 by 100 at the origin, a
            // shift of (10, 5) and ZoomFactor 2, the result is (100 - 20, 50 + 10) = (80, 60).
            Vector centerBeforeTran = _parentModel.XYToShift(X, Y);
            centerBeforeTran = centerBeforeTran * pzc.ZoomFactor;
            Point dispPnt = new Point(pzc.ContentRect.Left + pzc.ContentRect.Width / 2,
                pzc.ContentRect.Top + pzc.ContentRect.Height / 2);
            dispPnt.Offset(-centerBeforeTran.X, centerBeforeTran.Y);
            return dispPnt;
        }

        public void SetProperty(IOperatorProperty prop)
        {                        
            // Nothing is rebuilt when there is no property or the parent is not in keyframes mode,
            // so the previously published geometries stay as they are.
            if (prop == null || _parentModel.IsKeyframesMode == 0) return;
            List<Point> keyPnts = new List<Point>();            
            // Parameters 0, 1 and 2 are read as zoom, X and Y, in the order CalcPoint takes them.
            // The first key point comes from Keyframes[0] of each.
            double mainkeyZoom = ((TypedParameterValue<double>)prop.Parameters[0].Keyframes[0].key.Value).Value;
            double mainkeyX = ((TypedParameterValue<double>)prop.Parameters[1].Keyframes[0].key.Value).Value;
            double mainkeyY = ((TypedParameterValue<double>)prop.Parameters[2].Keyframes[0].key.Value).Value;            
            keyPnts.Add(CalcPoint(mainkeyZoom, mainkeyX, mainkeyY));
            //time-value pairs
            ParameterPoint[] kfAP = prop.Parameters[1].Keyframes[0].AnchorPoints;
            int idxKF = 1;
            if (kfAP != null)
            {
                // Middle points take X and Y from the anchor points of the first X and Y
                // keyframes, and zoom from the zoom keyframes from index 1 on. With 3 zoom
                // keyframes and 3 anchors, anchors 0 and 1 pair with zoom keyframes 1 and 2,
                // anchor 2 is skipped, and idxKF ends at 3.
                for (int i = 0; i < kfAP.Length; i++)
                {
                    if (idxKF < prop.Parameters[0].Keyframes.Count)
                    {
                        mainkeyZoom = ((TypedParameterValue<double>)prop.Parameters[0].Keyframes[idxKF].key.Value).Value;
                        idxKF++;
                        mainkeyX = ((TypedParameterValue<double>)prop.Parameters[1].Keyframes[0].AnchorPoints[i].Value).Value;
                        mainkeyY = ((TypedParameterValue<double>)prop.Parameters[2].Keyframes[0].AnchorPoints[i].Value).Value;
                        keyPnts.Add(CalcPoint(mainkeyZoom, mainkeyX, mainkeyY));
                    }
                }
            }
            //final keyframe
            if (idxKF < prop.Parameters[0].Keyframes.Count)
            {
                // The end point pairs the next unused zoom keyframe with Keyframes[1] of X and Y.
                // With 4 zoom keyframes and 2 anchors, idxKF is 3 here and the path has 4 points.
                // If the middle loop used up every zoom keyframe, no end point is added.
                mainkeyZoom = ((TypedParameterValue<double>)prop.Parameters[0].Keyframes[idxKF].key.Value).Value;
                mainkeyX = ((TypedParameterValue<double>)prop.Parameters[1].Keyframes[1].key.Value).Value;
                mainkeyY = ((TypedParameterValue<double>)prop.Parameters[2].Keyframes[1].key.Value).Value;
                keyPnts.Add(CalcPoint(mainkeyZoom, mainkeyX, mainkeyY));
            }      
           //Add an ellipsegeometry per key point to a pathgeometry as the running path of the zoom
            PathGeometry geo = new PathGeometry();            
            // Each key point becomes a circle of radius er, all collected in one geometry
            // published as KeysGeo.
            foreach (var p in keyPnts)
            {
                geo.AddGeometry(new EllipseGeometry(p, er, er));
            }
            _keysgeo = geo;
            OnPropertyChanged("KeysGeo");
            //Draw the curve interpolated between two adjacent keyzooms
            geo = new PathGeometry();            
            // Segment i spans the times of zoom keyframes i and i + 1. keyPnts never holds more
            // entries than there are zoom keyframes, so index i + 1 stays in range.
            MTime from = prop.Parameters[0].Keyframes[0].key.Time;
            for (int i = 0; i < keyPnts.Count - 1; i++)
            {
                MTime to = prop.Parameters[0].Keyframes[i + 1].key.Time;
                // The sample count is the whole-number display distance between the two key
                // points. Points 30 and 40 units apart give 50 samples spaced (to - from) / 50.
                // Points less than one unit apart give 0, so that segment is skipped while from
                // still advances.
                int steps = (int)(new Vector(keyPnts[i + 1].X - keyPnts[i].X, keyPnts[i + 1].Y - keyPnts[i].Y)).Length;
                if (steps != 0)
                {
                    // Zoom samples come from the zoom parameter, and InterpolatePositions fills
                    // the X and Y arrays in place. A segment is drawn only when both succeed.
                    double[] values = prop.Parameters[0].InterpolatedValues(from, (to - from) / steps, steps);
                    double[] xvalues = new double[steps];
                    double[] yvalues = new double[steps];
                    if ((values != null) && prop.InterpolatePositions(prop.Parameters[1].ID, prop.Parameters[2].ID, from, (to - from) / steps, steps, xvalues, yvalues))
                    {
                        Point[] points = new Point[steps];
                        for (int j = 0; j < steps; j++)
                        {
                            points[j] = CalcPoint(values[j], xvalues[j], yvalues[j]);
                        }
                        // Each segment is its own open figure, so a skipped segment shows as a
                        // break in the curve.
                        PathFigure pf = new PathFigure();
                        pf.StartPoint = points[0];
                        pf.IsClosed = false;
                        PolyLineSegment pls = new PolyLineSegment(points, true);
                        pf.Segments.Add(pls);
                        geo.Figures.Add(pf);
                        // The last segment, when it has at least two samples, also gets an
                        // arrowhead at its final sample.
                        if (i == keyPnts.Count - 2 && points.Length > 1)
                        {
                            // Wing offsets sit 20 back and 10 to each side of the tip, as if the
                            // path ran along +X. They are turned to the real heading and then
                            // moved onto the tip.
                            Point[] direction = { new Point(-20, 10), points[points.Length - 1], new Point(-20, -10) };
                            Point dir = new Point(points[points.Length - 1].X - points[points.Length - 2].X, points[points.Length - 1].Y - points[points.Length - 2].Y);
                            // Acos of the normalized X gives an angle from 0 to pi, and the sign
                            // of Y extends it to both half-planes: heading (0, 1) gives pi/2 and
                            // heading (0, -1) gives -pi/2.
                            double degree = (dir.Y > 0 ? 1 : -1) * Math.Acos(dir.X / Math.Sqrt(dir.X * dir.X + dir.Y * dir.Y));
                            direction[0] = Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.RotationPoint(direction[0], degree);
                            direction[2] = Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.RotationPoint(direction[2], degree);
                            // Adding the rotated offsets to the tip gives absolute wing points.
                            direction[0] = new Point(direction[1].X + direction[0].X, direction[1].Y + direction[0].Y);
                            direction[2] = new Point(direction[1].X + direction[2].X, direction[1].Y + direction[2].Y);
                            PathFigure pfarrow = new PathFigure();
                            pfarrow.StartPoint = direction[0];
                            pfarrow.IsClosed = false;
                            // The polyline runs wing, tip, wing, drawing an open V.
                            PolyLineSegment plsarrow = new PolyLineSegment(direction, true);
                            pfarrow.Segments.Add(plsarrow);
                            geo.Figures.Add(pfarrow);
                        }
                    }
                }
                // The next segment starts where this one ended, even when this one was skipped.
                from = to;
            }
            _curvegeo = geo;
            OnPropertyChanged("CurveGeo");
        }

        /// <summary>
        /// Null until SetProperty has built the geometry once.
        /// </summary>
        public Geometry KeysGeo
        {
            get { return _keysgeo; }
        }

        public Geometry CurveGeo
        {
            get
            {
                return _curvegeo;
            }
        }

    }
}
