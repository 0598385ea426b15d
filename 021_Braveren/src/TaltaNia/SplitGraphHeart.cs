/*
 * Adds a SplitGraph shape defined by six TGPoints: a start, an end, and an upper and a lower
 * control point on each side. The points travel with the base data through copying, binary save
 * and load, rotation and refresh. Binary output appends the six points after the base bytes in a
 * fixed order, and loading reads them back in that same order. Refresh turns each point into
 * fractions of the bounding box before the base recomputes the box, then maps those fractions onto
 * the new box.
 */
namespace Braveren.TaltaNia
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class SplitGraphHeart : SplitGraph
    {
        /// <summary>
        /// Leaves all six points null. GetBinaryData, Rotate and Refresh dereference them, so they
        /// need to be set first, for example by LoadFromBinaryData.
        /// </summary>
        public SplitGraphHeart()
        {
        }

        /// <summary>
        /// Copies the base state through the base copy constructor. Then it gives each point a new
        /// TGPoint built from the source's point, so the copy and the source do not share point
        /// objects.
        /// </summary>
        public SplitGraphHeart(SplitGraphHeart other)
            : base(other)
        {
            StartPoint = new TGPoint(other.StartPoint);
            EndPoint = new TGPoint(other.EndPoint);
            LeftControlPointUp = new TGPoint(other.LeftControlPointUp);
            LeftControlPointBottom = new TGPoint(other.LeftControlPointBottom);
            RightControlPointUp = new TGPoint(other.RightControlPointUp);
            RightControlPointBottom = new TGPoint(other.RightControlPointBottom);
        }

        public TGPoint StartPoint
        {
            get; set;
        }

        public TGPoint EndPoint
        {
            get; set;
        }

        public TGPoint LeftControlPointUp
        {
            get; set;
        }

        public TGPoint LeftControlPointBottom
        {
            get; set;
        }

        public TGPoint RightControlPointUp
        {
            get; set;
        }

        public TGPoint RightControlPointBottom
        {
            get; set;
        }

        public override SplitGraphType GetSplitGraphType()
        {
            return SplitGraphType.SPLIT_HEART;
        }

        /// <summary>
        /// Returns false for this shape whatever its points are.
        /// </summary>
        public override bool IsLineOrCurve()
        {
            return false;
        }

        /// <summary>
        /// Starts from the base bytes, then appends each point mapped through RotatePointByCenter
        /// with the negated RotateAngle. The order is start, end, left up, left bottom, right up,
        /// right bottom. LoadFromBinaryData reads in this same order, so the two must change
        /// together.
        /// </summary>
        public override List<byte> GetBinaryData(double width, double height)
        {
            var result = base.GetBinaryData(width, height);

            result.AddRange(this.RotatePointByCenter(this.StartPoint, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.EndPoint, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.LeftControlPointUp, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.LeftControlPointBottom, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.RightControlPointUp, width, height, -this.RotateAngle).GetBinaryData());
            result.AddRange(this.RotatePointByCenter(this.RightControlPointBottom, width, height, -this.RotateAngle).GetBinaryData());

            return result;
        }

        /// <summary>
        /// Reads the base fields first, then the six points in the order GetBinaryData writes them.
        /// index is threaded by ref through every read, so each read starts where the previous one
        /// left the position.
        /// </summary>
        public override void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            base.LoadFromBinaryData(binaryData, ref index);
            // A new TGPoint is created for each field before loading, so points from an earlier
            // load or assignment are replaced rather than filled in place.
            this.StartPoint = new TGPoint();
            this.StartPoint.LoadFromBinaryData(binaryData, ref index);

            this.EndPoint = new TGPoint();
            this.EndPoint.LoadFromBinaryData(binaryData, ref index);

            this.LeftControlPointUp = new TGPoint();
            this.LeftControlPointUp.LoadFromBinaryData(binaryData, ref index);

            this.LeftControlPointBottom = new TGPoint();
            this.LeftControlPointBottom.LoadFromBinaryData(binaryData, ref index);

            this.RightControlPointUp = new TGPoint();
            this.RightControlPointUp.LoadFromBinaryData(binaryData, ref index);

            this.RightControlPointBottom = new TGPoint();
            this.RightControlPointBottom.LoadFromBinaryData(binaryData, ref index);
        }

        /// <summary>
        /// Lets the base rotate its own state first. Then it replaces each of the six points with
        /// its RotatePointByCenter result for the same width, height and angle.
        /// </summary>
        protected override void Rotate(double width, double height, double rotateAngle)
        {
            base.Rotate(width, height, rotateAngle);

            this.StartPoint = this.RotatePointByCenter(this.StartPoint, width, height, rotateAngle);
            this.EndPoint = this.RotatePointByCenter(this.EndPoint, width, height, rotateAngle);
            this.LeftControlPointUp = this.RotatePointByCenter(this.LeftControlPointUp, width, height, rotateAngle);
            this.LeftControlPointBottom = this.RotatePointByCenter(this.LeftControlPointBottom, width, height, rotateAngle);
            this.RightControlPointUp = this.RotatePointByCenter(this.RightControlPointUp, width, height, rotateAngle);
            this.RightControlPointBottom = this.RotatePointByCenter(this.RightControlPointBottom, width, height, rotateAngle);
        }

        /// <summary>
        /// Works in three phases. First it maps TopLeft, BottomRight and each point with the
        /// negated RotateAngle and turns each point into fractions of that box: with corners
        /// (100,50) and (300,150), the width is 200 and the height 100, so a point at (200,100)
        /// becomes (0.5,0.5). Then base.Refresh takes the four new corners. Finally each fraction
        /// is scaled to the new box and mapped with the positive angle: with corners (0,0) and
        /// (400,200), (0.5,0.5) becomes (200,100) before that mapping.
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
            // Math.Abs makes the size independent of which corner is larger. The division below
            // assumes both sizes are non-zero, because double division by zero yields infinity or
            // NaN rather than an exception.
            width = Math.Abs(topLeft.X - bottomRight.X);
            height = Math.Abs(topLeft.Y - bottomRight.Y);

            tempPoint = this.RotatePointByCenter(this.StartPoint, sequenceWidth, sequenceHeight, -this.RotateAngle);
            // From here until the base call, StartPoint and the other five points hold
            // box-relative fractions, not coordinates.
            this.StartPoint = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.EndPoint, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.EndPoint = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.LeftControlPointUp, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.LeftControlPointUp = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.LeftControlPointBottom, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.LeftControlPointBottom = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.RightControlPointUp, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.RightControlPointUp = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            tempPoint = this.RotatePointByCenter(this.RightControlPointBottom, sequenceWidth, sequenceHeight, -this.RotateAngle);
            this.RightControlPointBottom = new TGPoint((tempPoint.X - topLeft.X) / width, (tempPoint.Y - topLeft.Y) / height);

            // rotate back
            base.Refresh(topLeftPoint, topRightPoint, bottomLeftPoint, bottomRightPoint, sequenceWidth, sequenceHeight);

            // The box is measured again because base.Refresh received new corner points; the
            // fractions are scaled to this box, not to the one measured above.
            topLeft = this.RotatePointByCenter(this.TopLeft, sequenceWidth, sequenceHeight, -this.RotateAngle);
            bottomRight = this.RotatePointByCenter(this.BottomRight, sequenceWidth, sequenceHeight, -this.RotateAngle);
            width = Math.Abs(topLeft.X - bottomRight.X);
            height = Math.Abs(topLeft.Y - bottomRight.Y);

            // Reverses the normalization: each fraction is multiplied by the size and the box
            // origin is added, then the result is mapped with the positive RotateAngle.
            tempPoint = new TGPoint((this.StartPoint.X * width) + topLeft.X, (this.StartPoint.Y * height) + topLeft.Y);
            this.StartPoint = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.EndPoint.X * width) + topLeft.X, (this.EndPoint.Y * height) + topLeft.Y);
            this.EndPoint = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.LeftControlPointUp.X * width) + topLeft.X, (this.LeftControlPointUp.Y * height) + topLeft.Y);
            this.LeftControlPointUp = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.LeftControlPointBottom.X * width) + topLeft.X, (this.LeftControlPointBottom.Y * height) + topLeft.Y);
            this.LeftControlPointBottom = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.RightControlPointUp.X * width) + topLeft.X, (this.RightControlPointUp.Y * height) + topLeft.Y);
            this.RightControlPointUp = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);

            tempPoint = new TGPoint((this.RightControlPointBottom.X * width) + topLeft.X, (this.RightControlPointBottom.Y * height) + topLeft.Y);
            this.RightControlPointBottom = this.RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, this.RotateAngle);
        }

        /// <summary>
        /// Returns a new SplitGraphHeart through the copy constructor, so callers holding a
        /// SplitGraph reference get a copy of the same concrete type.
        /// </summary>
        public override SplitGraph Copy()
        {
            return new SplitGraphHeart(this);
        }
    }
}
