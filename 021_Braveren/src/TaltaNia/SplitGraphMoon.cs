/*
 * Adds a SplitGraph shape described by a start point, an end point and two pairs of control
 * points, ControlPoint1 and ControlPoint2, each with a start and an end. Each of these six points
 * follows the base data through copying, binary save and load, rotation and refresh. Save and load
 * use one fixed point order that both methods share. Refresh stores the points as fractions of the
 * bounding box while the base updates the box, then turns the fractions back into coordinates on
 * the new box.
 */
namespace Braveren.TaltaNia
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class SplitGraphMoon : SplitGraph
    {
        /// <summary>
        /// All six points start null and are dereferenced by GetBinaryData, Rotate and Refresh, so
        /// they must be assigned or loaded first.
        /// </summary>
        public SplitGraphMoon()
        {
        }

        /// <summary>
        /// The base copy constructor handles the inherited state. Each point then gets a fresh
        /// TGPoint built from the source point, so later changes to one shape's point objects do
        /// not reach the other.
        /// </summary>
        public SplitGraphMoon(SplitGraphMoon other)
            : base(other)
        {
            StartPoint = new TGPoint(other.StartPoint);
            EndPoint = new TGPoint(other.EndPoint);
            ControlPoint1_Start = new TGPoint(other.ControlPoint1_Start);
            ControlPoint1_End = new TGPoint(other.ControlPoint1_End);
            ControlPoint2_Start = new TGPoint(other.ControlPoint2_Start);
            ControlPoint2_End = new TGPoint(other.ControlPoint2_End);
        }

        public TGPoint StartPoint
        {
            get; set;
        }

        public TGPoint EndPoint
        {
            get; set;
        }

        public TGPoint ControlPoint1_Start
        {
            get; set;
        }

        public TGPoint ControlPoint1_End
        {
            get; set;
        }

        public TGPoint ControlPoint2_Start
        {
            get; set;
        }

        public TGPoint ControlPoint2_End
        {
            get; set;
        }

        public override SplitGraphType GetSplitGraphType()
        {
            return SplitGraphType.SPLIT_MOON;
        }

        /// <summary>
        /// Returns false for this shape in every case.
        /// </summary>
        public override bool IsLineOrCurve()
        {
            return false;
        }

        /// <summary>
        /// Appends to the base bytes each point passed through RotatePointByCenter with the negated
        /// RotateAngle. The order is start, end, control 1 start, control 1 end, control 2 start,
        /// control 2 end, and the reader depends on that order.
        /// </summary>
        public override List<byte> GetBinaryData(double width, double height)
        {
            var result = base.GetBinaryData(width, height);

            result.AddRange(this.RotatePointByCenter(this.StartPoint, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.EndPoint, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.ControlPoint1_Start, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.ControlPoint1_End, width, height, -this.RotateAngle).GetBinaryData());

            result.AddRange(this.RotatePointByCenter(this.ControlPoint2_Start, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.ControlPoint2_End, width, height, -this.RotateAngle).GetBinaryData());

            return result;
        }

        /// <summary>
        /// Mirrors GetBinaryData's order: base fields, then the six points. The shared ref index
        /// carries the read position from one call to the next, so inserting or reordering a read
        /// shifts every later field.
        /// </summary>
        public override void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            base.LoadFromBinaryData(binaryData, ref index);
            // Each field gets a new TGPoint before it is loaded, so an earlier point object is
            // replaced, not modified.
            this.StartPoint = new TGPoint();
            this.StartPoint.LoadFromBinaryData(binaryData, ref index);

            this.EndPoint = new TGPoint();
            this.EndPoint.LoadFromBinaryData(binaryData, ref index);

            this.ControlPoint1_Start = new TGPoint();
            this.ControlPoint1_Start.LoadFromBinaryData(binaryData, ref index);

            this.ControlPoint1_End = new TGPoint();
            this.ControlPoint1_End.LoadFromBinaryData(binaryData, ref index);

            this.ControlPoint2_Start = new TGPoint();
            this.ControlPoint2_Start.LoadFromBinaryData(binaryData, ref index);

            this.ControlPoint2_End = new TGPoint();
            this.ControlPoint2_End.LoadFromBinaryData(binaryData, ref index);
        }

        /// <summary>
        /// The base rotates first, then every point is replaced by RotatePointByCenter applied with
        /// the same width, height and angle.
        /// </summary>
        protected override void Rotate(double width, double height, double rotateAngle)
        {
            base.Rotate(width, height, rotateAngle);

            this.StartPoint = this.RotatePointByCenter(this.StartPoint, width, height, rotateAngle);
            this.EndPoint = this.RotatePointByCenter(this.EndPoint, width, height, rotateAngle);
            this.ControlPoint1_Start = this.RotatePointByCenter(this.ControlPoint1_Start, width, height, rotateAngle);
            this.ControlPoint1_End = this.RotatePointByCenter(this.ControlPoint1_End, width, height, rotateAngle);
            this.ControlPoint2_Start = this.RotatePointByCenter(this.ControlPoint2_Start, width, height, rotateAngle);
            this.ControlPoint2_End = this.RotatePointByCenter(this.ControlPoint2_End, width, height, rotateAngle);
        }

        /// <summary>
        /// Keeps the points at the same relative place in the box while the base updates it.
        /// Example: with corners (0,0) and (400,200) after mapping with the negated angle, a point
        /// at (100,150) becomes (0.25,0.75). If the base then leaves the corners at (50,50) and
        /// (250,150), the size is 200 by 100, so the point becomes (0.25*200+50, 0.75*100+50) =
        /// (100,125) before mapping with the positive angle.
        /// </summary>
        public override void Refresh(TGPoint topLeftPoint, TGPoint topRightPoint, TGPoint bottomLeftPoint, TGPoint bottomRightPoint, double sequenceWidth, double sequenceHeight)
        {
            TGPoint topLeft;
            TGPoint bottomRight;
            double width;
            double height;
            TGPoint tempPoint;

            topLeft = this.RotatePointByCenter(this.TopLeft, sequenceWidth, sequenceHeight, -this.RotateAngle);
            bottomRight = this.RotatePointByCenter(this.BottomRight, sequenceWidth, sequenceHeight, -this.RotateAngle);
            // Math.Abs makes the size independent of corner order, but the offsets below still use
            // topLeft as the origin. A zero width or height makes the divisions yield infinity or
            // NaN.
            width = Math.Abs(topLeft.X - bottomRight.X);
            height = Math.Abs(topLeft.Y - bottomRight.Y);

            tempPoint = this.RotatePointByCenter(this.StartPoint, sequenceWidth, sequenceHeight, -this.RotateAngle);
            // Until the base call, the six point properties hold fractions of the box rather than
            // coordinates.
            this.StartPoint = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.EndPoint, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.EndPoint = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.ControlPoint1_Start, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.ControlPoint1_Start = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.ControlPoint1_End, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.ControlPoint1_End = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.ControlPoint2_Start, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.ControlPoint2_Start = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.ControlPoint2_End, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.ControlPoint2_End = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            // rotate back
            base.Refresh(topLeftPoint, topRightPoint, bottomLeftPoint, bottomRightPoint, sequenceWidth, sequenceHeight);

            // The box is measured again so the fractions are scaled to the corners that
            // base.Refresh was given, not to the earlier ones.
            topLeft = this.RotatePointByCenter(this.TopLeft, sequenceWidth, sequenceHeight, -this.RotateAngle);
            bottomRight = this.RotatePointByCenter(this.BottomRight, sequenceWidth, sequenceHeight, -this.RotateAngle);
            width = Math.Abs(topLeft.X - bottomRight.X);
            height = Math.Abs(topLeft.Y - bottomRight.Y);

            // Fraction times size plus the box origin restores a coordinate, which is then mapped
            // with the positive RotateAngle.
            tempPoint = new TGPoint((this.StartPoint.X * width) + topLeft.X, (this.StartPoint.Y * height) + topLeft.Y);
            this.StartPoint = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.EndPoint.X * width) + topLeft.X, (this.EndPoint.Y * height) + topLeft.Y);
            this.EndPoint = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.ControlPoint1_Start.X * width) + topLeft.X, (this.ControlPoint1_Start.Y * height) + topLeft.Y);
            this.ControlPoint1_Start = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.ControlPoint1_End.X * width) + topLeft.X, (this.ControlPoint1_End.Y * height) + topLeft.Y);
            this.ControlPoint1_End = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.ControlPoint2_Start.X * width) + topLeft.X, (this.ControlPoint2_Start.Y * height) + topLeft.Y);
            this.ControlPoint2_Start = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.ControlPoint2_End.X * width) + topLeft.X, (this.ControlPoint2_End.Y * height) + topLeft.Y);
            this.ControlPoint2_End = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);
        }

        /// <summary>
        /// Goes through the copy constructor, so a caller holding a SplitGraph gets back a
        /// SplitGraphMoon with its own point objects.
        /// </summary>
        public override SplitGraph Copy()
        {
            return new SplitGraphMoon(this);
        }
    }
}
