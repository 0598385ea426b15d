using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Runs the geometric operators of an operation list (rotate, straighten, crop, flip) in
    /// order against a source size: the size and crop each one leaves, points mapped forward and
    /// back through them, the picture itself, and the one combined geometry effect the clip
    /// stores. The static members are the corner and line geometry the operators share.
    /// Corner arguments always come in the order top-left, top-right, bottom-left, bottom-right.
    /// </summary>
    public class GeometricProcessingHelper
    {
        // Parameter slots of the combined geometry effect (CombinedGeoProcessing).
        private const int TopSlot = 0;
        private const int BottomSlot = 1;
        private const int LeftSlot = 2;
        private const int RightSlot = 3;
        private const int AngleSlot = 6;

        private readonly List<IImageGeometryOperator> _ops = new List<IImageGeometryOperator>();
        // _sizes[i] is the input size of _ops[i]; the last entry is the size the last one leaves.
        private readonly List<Size> _sizes = new List<Size>();
        private readonly bool _wantFinalClipping;
        private Rect _finalClipping;

        public GeometricProcessingHelper(ImageOperations ops, Size sourceSize, bool wantFinalClipping)
        {
            _wantFinalClipping = wantFinalClipping;
            _sizes.Add(sourceSize);
            Rect cropping = new Rect(sourceSize);
            if (ops != null)
            {
                foreach (IImageOperator op in ops.CreateExtractedGeoProcessing())
                {
                    IImageGeometryOperator geo = op as IImageGeometryOperator;
                    Size input = _sizes[_sizes.Count - 1];
                    cropping = geo.ResultCropping(input, cropping);
                    _ops.Add(geo);
                    _sizes.Add(geo.ResultDimensions(input));
                }
            }
            // The crop can not reach past the picture the last operator leaves.
            Rect result = new Rect(_sizes[_sizes.Count - 1]);
            cropping.Intersect(result);
            _finalClipping = cropping.IsEmpty ? result : cropping;
        }

        /// <summary>
        /// The rectangle the final clipping cuts out of the last operator's result.
        /// </summary>
        public Rect FinalClipping
        {
            get { return _finalClipping; }
        }

        public Size GetResultSize()
        {
            return _wantFinalClipping ? _finalClipping.Size : _sizes[_sizes.Count - 1];
        }

        public BitmapSource Apply(BitmapSource source)
        {
            BitmapSource result = source;
            foreach (IImageGeometryOperator op in _ops)
                result = op.Apply(result);
            if (_wantFinalClipping && result != null)
                result = new FinalClipping(_sizes[_sizes.Count - 1], _finalClipping).Apply(result);
            return result;
        }

        /// <summary>
        /// Maps a source point through the operators before upTo (all of them, and the final
        /// clipping, when upTo is null or not in the list).
        /// </summary>
        public Point GetResultPoint(Point sourcePoint, IImageOperator upTo)
        {
            int end = IndexOf(upTo);
            Point p = sourcePoint;
            for (int i = 0; i < end; i++)
                p = _ops[i].TransformPoint(_sizes[i], p);
            if (end == _ops.Count && _wantFinalClipping)
                p.Offset(-_finalClipping.X, -_finalClipping.Y);
            return p;
        }

        /// <summary>
        /// The reverse of GetResultPoint: a point as the operator upTo gets it (or of the final
        /// result, when upTo is null) mapped back into source pixels.
        /// </summary>
        public Point GetSourcePoint(Point resultPoint, IImageOperator upTo)
        {
            int end = IndexOf(upTo);
            Point p = resultPoint;
            if (end == _ops.Count && _wantFinalClipping)
                p.Offset(_finalClipping.X, _finalClipping.Y);
            for (int i = end - 1; i >= 0; i--)
                p = _ops[i].InvertTransformPoint(_sizes[i], p);
            return p;
        }

        /// <summary>
        /// Maps each Point or Rect of the list back into source pixels, in place; a Rect becomes
        /// the upright bounds of its mapped corners.
        /// </summary>
        public void ObjectListToSource(object[] objects, IImageOperator upTo)
        {
            if (objects == null)
                return;
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] is Point)
                {
                    objects[i] = GetSourcePoint((Point)objects[i], upTo);
                }
                else if (objects[i] is Rect && !((Rect)objects[i]).IsEmpty)
                {
                    Rect r = (Rect)objects[i];
                    objects[i] = BoundingRect(GetSourcePoint(r.TopLeft, upTo), GetSourcePoint(r.TopRight, upTo),
                        GetSourcePoint(r.BottomLeft, upTo), GetSourcePoint(r.BottomRight, upTo));
                }
            }
        }

        /// <summary>
        /// The whole geometry as one engine effect: the turn of the rotate and straighten
        /// operators, and the final clipping as margins of the picture they leave.
        /// </summary>
        public RTFxGeometricImageOperator GetCombinedGeoEffect()
        {
            double angle = 0;
            foreach (IImageGeometryOperator op in _ops)
            {
                if (op is ImageRotate)
                    angle += ((ImageRotate)op).Rotate;
                else if (op is ImageStraighten)
                    angle += ((ImageStraighten)op).Angle;
            }
            return new CombinedGeoProcessing(_sizes[_sizes.Count - 1], _finalClipping, angle);
        }

        private int IndexOf(IImageOperator upTo)
        {
            for (int i = 0; upTo != null && i < _ops.Count; i++)
            {
                if (ReferenceEquals(_ops[i], upTo))
                    return i;
            }
            return _ops.Count;
        }

        /// <summary>
        /// Splits a stored combined geometry effect (see GetCombinedGeoEffect) into its quarter
        /// turn, its straighten angle and its crop, for operators run in the order rotate,
        /// straighten, crop on a source of sourceSize.
        /// </summary>
        public static void SplitCombinedGeometry(Size sourceSize, IOperatorProperty property, ImageCrop crop, ImageRotate rotate, ImageStraighten straighten)
        {
            if (property == null)
                return;
            double angle = GetValue(property, AngleSlot);
            int quarter = (int)Math.Round(angle / 90.0) * 90;
            if (rotate != null)
                rotate.Rotate = quarter;
            if (straighten != null)
                straighten.ApplyAngle(angle - quarter);
            if (crop == null)
                return;
            Size size = sourceSize;
            if (rotate != null)
                size = rotate.ResultDimensions(size);
            if (straighten != null)
                size = straighten.ResultDimensions(size);
            double left = size.Width * GetValue(property, LeftSlot) / 100.0;
            double top = size.Height * GetValue(property, TopSlot) / 100.0;
            double right = size.Width * GetValue(property, RightSlot) / 100.0;
            double bottom = size.Height * GetValue(property, BottomSlot) / 100.0;
            crop.SetTargetRect(size, new Rect(left, top, Math.Max(0, size.Width - left - right), Math.Max(0, size.Height - top - bottom)), true);
        }

        private static double GetValue(IOperatorProperty property, int slot)
        {
            IParameter p = property.GetParameter(slot);
            ParameterValue value = p != null ? p.InterpolatedValue(MTime.Zero) : null;
            if (value is TypedParameterValue<double>)
                return ((TypedParameterValue<double>)value).Value;
            if (value is TypedParameterValue<int>)
                return ((TypedParameterValue<int>)value).Value;
            return 0.0;
        }

        #region Geometry

        public static Point GetCenter(Point p1, Point p2)
        {
            return new Point((p1.X + p2.X) / 2.0, (p1.Y + p2.Y) / 2.0);
        }

        public static double Distance(Point p1, Point p2)
        {
            return (p2 - p1).Length;
        }

        /// <summary>
        /// The greater of the horizontal and the vertical distance.
        /// </summary>
        public static double GetGreaterD1Distance(Point p1, Point p2)
        {
            return Math.Max(Math.Abs(p2.X - p1.X), Math.Abs(p2.Y - p1.Y));
        }

        /// <summary>
        /// A turn by angle degrees about the middle of rect.
        /// </summary>
        public static RotateTransform GetRotateTransform(Rect rect, double angle)
        {
            return new RotateTransform(angle, rect.X + rect.Width / 2.0, rect.Y + rect.Height / 2.0);
        }

        private static Point Rotate(Point p, Point center, double angle)
        {
            return GraphicsHelper.RotatePoint(p, angle * Math.PI / 180.0, center);
        }

        /// <summary>
        /// The corners of rect turned by angle degrees about its middle.
        /// </summary>
        public static void TransformRectCorners(Rect rect, double angle, out Point tl, out Point tr, out Point bl, out Point br)
        {
            Point center = GetCenter(rect.TopLeft, rect.BottomRight);
            tl = Rotate(rect.TopLeft, center, angle);
            tr = Rotate(rect.TopRight, center, angle);
            bl = Rotate(rect.BottomLeft, center, angle);
            br = Rotate(rect.BottomRight, center, angle);
        }

        /// <summary>
        /// A point of a source turned by angle degrees about the middle of sourceRect, placed in
        /// the result of resultSize that holds the whole turned source in its middle.
        /// </summary>
        public static Point TransformPoint(Size sourceDimensions, Size resultSize, Rect sourceRect, Point point, double angle)
        {
            Point p = Rotate(point, GetCenter(sourceRect.TopLeft, sourceRect.BottomRight), angle);
            p.Offset((resultSize.Width - sourceDimensions.Width) / 2.0, (resultSize.Height - sourceDimensions.Height) / 2.0);
            return p;
        }

        public static Rect BoundingRect(Point tl, Point tr, Point bl, Point br)
        {
            double left = Math.Min(Math.Min(tl.X, tr.X), Math.Min(bl.X, br.X));
            double top = Math.Min(Math.Min(tl.Y, tr.Y), Math.Min(bl.Y, br.Y));
            double right = Math.Max(Math.Max(tl.X, tr.X), Math.Max(bl.X, br.X));
            double bottom = Math.Max(Math.Max(tl.Y, tr.Y), Math.Max(bl.Y, br.Y));
            return new Rect(new Point(left, top), new Point(right, bottom));
        }

        /// <summary>
        /// Replaces the four points by the corners of their upright bounds.
        /// </summary>
        public static void GetBoundingRectCorners(ref Point tl, ref Point tr, ref Point bl, ref Point br)
        {
            Rect r = BoundingRect(tl, tr, bl, br);
            tl = r.TopLeft;
            tr = r.TopRight;
            bl = r.BottomLeft;
            br = r.BottomRight;
        }

        /// <summary>
        /// Reorders the four corners of a (turned) quadrilateral so that each argument holds the
        /// corner its name says: they are taken round their middle, starting at the one nearest
        /// the top-left direction.
        /// </summary>
        public static void SortCorners(ref Point tl, ref Point tr, ref Point bl, ref Point br)
        {
            Point[] corners = new Point[] { tl, tr, bl, br };
            double cx = (tl.X + tr.X + bl.X + br.X) / 4.0;
            double cy = (tl.Y + tr.Y + bl.Y + br.Y) / 4.0;
            double[] angles = new double[4];
            for (int i = 0; i < 4; i++)
                angles[i] = Math.Atan2(corners[i].Y - cy, corners[i].X - cx);
            Array.Sort(angles, corners);
            // On screen (y down) the corners go round as top-left, top-right, bottom-right,
            // bottom-left; top-left lies at -135 degrees.
            int first = 0;
            double best = double.MaxValue;
            for (int i = 0; i < 4; i++)
            {
                double d = Math.Abs(Math.IEEERemainder(angles[i] + 0.75 * Math.PI, 2.0 * Math.PI));
                if (d < best)
                {
                    best = d;
                    first = i;
                }
            }
            tl = corners[first];
            tr = corners[(first + 1) % 4];
            br = corners[(first + 2) % 4];
            bl = corners[(first + 3) % 4];
        }

        /// <summary>
        /// Where the line through center and through meets the line a-b or the line b-c,
        /// whichever meeting is nearer to center (two edges that meet at corner b). A line
        /// parallel to both gives through back.
        /// </summary>
        public static Point FindCloserIntersection(Point center, Point through, Point a, Point b, Point c)
        {
            Vector dir = through - center;
            double t1 = LineParameter(center, dir, a, b);
            double t2 = LineParameter(center, dir, b, c);
            if (double.IsNaN(t1) && double.IsNaN(t2))
                return through;
            double t;
            if (double.IsNaN(t1))
                t = t2;
            else if (double.IsNaN(t2))
                t = t1;
            else
                t = Math.Abs(t1) <= Math.Abs(t2) ? t1 : t2;
            return center + dir * t;
        }

        // The t at which center + t * dir lies on the line p-q; NaN when the two are parallel.
        private static double LineParameter(Point center, Vector dir, Point p, Point q)
        {
            Vector edge = q - p;
            double denom = Vector.CrossProduct(dir, edge);
            if (Math.Abs(denom) < 1e-12)
                return double.NaN;
            return Vector.CrossProduct(p - center, edge) / denom;
        }

        #endregion
    }
}
