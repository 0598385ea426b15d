/*
 * Defines event-argument types for file progress, overwrite prompts and job state, plus a family
 * of split shapes whose geometry is kept in coordinates normalized to the sequence size. TGPoint
 * holds one such point and reads and writes it as two 4-byte floats. SplitGraph keeps a frame of
 * centre, four corners and rotation data, and the subclasses here add their own points or radii.
 * GetBinaryData writes a type tag, the centre and the corners turned back by -RotateAngle, then
 * subclass data; GetSplitGraphFromBinaryData reads the tag, builds the matching subclass, loads it
 * and turns its points by a given angle. Refresh rebuilds the frame from pixel-space corners.
 */
using System;
using System.Collections.Generic;


namespace Braveren.TaltaNia
{
    //------------------------------------------------------------------------
    // ArchiverProgressEventArgs
    //------------------------------------------------------------------------
    public class ArchiverProgressEventArgs : System.ComponentModel.CancelEventArgs
    {
        // data members
        string _fileName;
        double _percent;

        // ctor
        public ArchiverProgressEventArgs(string fileName, double percent) : base(false)
        {
            // Cancel starts false through base(false); a handler can set it to true, while the
            // file name and percent stay read-only.
            _fileName = fileName;
            _percent = percent;
        }

        // FileName property
        public string FileName { get { return _fileName; } }

        // Percent property
        public double Percent { get { return _percent; } }

    };

    //------------------------------------------------------------------------
    // FileOverwriteEventArgs
    //------------------------------------------------------------------------
    public class FileOverwriteEventArgs : System.EventArgs
    {
        // data members
        string _fileName;

        // ctor
        public FileOverwriteEventArgs(string fileName)
        {
            // Only Overwrite is writable, so a handler's decision is the single value that can
            // come back from the event.
            _fileName = fileName;
            // initialize to not overwrite
            Overwrite = false;
        }

        // FileName property
        public string FileName { get { return _fileName; } }

        // Overwrite property
        public bool Overwrite { get; set; }

    }
    //------------------------------------------------------------------------
    // JobEventArgs
    //------------------------------------------------------------------------
    public class JobEventArgs : System.EventArgs
    {
        // data members
        JobProgressionState _progressionState;
        /// <summary>
        /// Stays 0 for a plain state change, holds the given value while in progress and is forced
        /// to 100.0 on completion.
        /// </summary>
        double _percent;
        /// <summary>
        /// Also writable through Abort, so a handler can change it after construction.
        /// </summary>
        bool _abort;
        JobCompletionStatus _completionStatus;

        // ctor
        public JobEventArgs(JobProgressionState progressionState)
        {
            _progressionState = progressionState;
            _percent = 0;
            _abort = false;
            _completionStatus = JobCompletionStatus.None;
        }

        // ctor
        public JobEventArgs(double percent)
        {
            // A percent update always reports InProgress with no completion status.
            _progressionState = JobProgressionState.InProgress;
            _percent = percent;
            _abort = false;
            _completionStatus = JobCompletionStatus.None;
        }

        // ctor
        public JobEventArgs(JobCompletionStatus completionStatus)
        {
            // Every completion reports Completed at 100 percent whatever its status; _abort starts
            // true only for JobCompletionStatus.Aborted.
            _progressionState = JobProgressionState.Completed;
            _percent = 100.0;
            _abort = (completionStatus == JobCompletionStatus.Aborted);
            _completionStatus = completionStatus;
        }

        // ProgressionState property
        public JobProgressionState ProgressionState { get { return _progressionState; } }

        // Percent property
        public double Percent { get { return _percent; } }

        // Abort property
        public bool Abort { get { return _abort; } set { _abort = value; } }

        // CompletionStatus property
        public JobCompletionStatus CompletionStatus { get { return _completionStatus; } }

    }


    /// <summary>
    /// Mutable point; in the split shapes X and Y are fractions of the sequence width and height,
    /// so 0 to 1 spans the frame.
    /// </summary>
    [Serializable]
    public class TGPoint
    {
        /// <summary>
        /// Per-axis tolerance used by Equals.
        /// </summary>
        private const double ZERO = 1E-8;
        public double X;
        public double Y;
        public TGPoint()
        {
            this.X = 0;
            this.Y = 0;
        }

        public TGPoint(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public TGPoint(TGPoint value)
        {
            this.X = value.X;
            this.Y = value.Y;
        }
#pragma warning disable IDE1006
        /// <summary>
        /// Compares each coordinate within ZERO, so (0.5, 0.5) equals (0.5 + 1E-9, 0.5); this is an
        /// overload taking TGPoint and leaves object.Equals and GetHashCode as they are.
        /// </summary>
        public bool Equals(TGPoint value)
#pragma warning restore IDE1006
        {
            return Math.Abs(X - value.X) < ZERO && Math.Abs(Y - value.Y) < ZERO;
        }

        /// <summary>
        /// Narrows each coordinate to float and appends its 4 bytes in the machine's byte order, X
        /// then Y, 8 bytes in all; a point written and read back carries float precision, so it may
        /// no longer match the original within ZERO.
        /// </summary>
        public List<byte> GetBinaryData()
        {
            List<byte> binaryData;
            binaryData = new List<byte>();
            float tempData;
            tempData = (float)X;
            binaryData.AddRange(BitConverter.GetBytes(tempData));
            tempData = (float)Y;
            binaryData.AddRange(BitConverter.GetBytes(tempData));
            return binaryData;
        }

        /// <summary>
        /// Reads X then Y as floats from index and advances index by 8, so calls chain over one
        /// buffer; fewer than 8 bytes from index makes BitConverter throw.
        /// </summary>
        public void LoadFromBinaryData( byte[] binaryData, ref int index)
        {
            X = BitConverter.ToSingle(binaryData, index);
            index = index + 4;
            Y = BitConverter.ToSingle(binaryData, index);
            index = index + 4;
        }

        /// <summary>
        /// Euclidean distance in whatever units the points use; Refresh passes pixel points and
        /// divides the result by the sequence size.
        /// </summary>
        public static double GetLengthBetweenTwoPoint(TGPoint point1, TGPoint point2)
        {
            return Math.Sqrt(Math.Pow(point1.X - point2.X, 2) + Math.Pow(point1.Y - point2.Y, 2));
        }

        /// <summary>
        /// True when either coordinate lies outside the unit square; 0 and 1 count as inside, so
        /// (1, 0) is not external but (1.0001, 0) is.
        /// </summary>
        public static bool IsExternPoint(TGPoint point)
        {
            return point.X<0 || point.X>1 || point.Y<0 || point.Y>1;
        }
    }

    /// <summary>
    /// RotateAngle is in degrees and the points are normalized; CenterPoint must be set before
    /// serializing, rotating or refreshing, because RotatePointByCenter reads it.
    /// </summary>
    [Serializable]
    public abstract class SplitGraph
    {
        /// <summary>
        /// The returned tag is written first by GetBinaryData and chooses the class on load.
        /// </summary>
        public abstract SplitGraphType GetSplitGraphType();

        /// <summary>
        /// SplitGraphLine and SplitGraphCurve return true; SplitGraphOval and
        /// SplitGraphGeneralPolygon return false.
        /// </summary>
        public abstract bool IsLineOrCurve();

        /// <summary>
        /// Each subclass here returns a new instance through its copy constructor, so the copy
        /// shares no points with the source.
        /// </summary>
        public abstract SplitGraph Copy();

        public SplitGraph() { }

        /// <summary>
        /// Copies every point into a new TGPoint; this requires all seven point properties of other
        /// to be non-null.
        /// </summary>
        public SplitGraph(SplitGraph other)
        {
            IsSelected = other.IsSelected;
            BorderWidth = other.BorderWidth;
            BorderColor = other.BorderColor;
            BorderOpacity = other.BorderOpacity;
            CenterPoint = new TGPoint(other.CenterPoint);
            RectangeWidth = other.RectangeWidth;
            RectangeHeight = other.RectangeHeight;
            RotateAngle = other.RotateAngle;
            DeviationAngle = other.DeviationAngle;
            TopLeft = new TGPoint(other.TopLeft);
            TopRight = new TGPoint(other.TopRight);
            BottomRight = new TGPoint(other.BottomRight);
            BottomLeft = new TGPoint(other.BottomLeft);
            RotateBasePoint = new TGPoint(other.RotateBasePoint);
            RotatePoint = new TGPoint(other.RotatePoint);
            SwivelAngle = other.SwivelAngle;
            TiltAngle = other.TiltAngle;
            GraphID = other.GraphID;
            LocationIndex = other.LocationIndex;
        }

        public bool IsSelected { get; set; }

        public int BorderWidth { get; set; }

        public uint BorderColor { get; set; }

        public double BorderOpacity { get; set; }

        public TGPoint CenterPoint { get; set; }

        public double RectangeWidth { get; set; }

        public double RectangeHeight { get; set; }

        public double RotateAngle { get; set; }

        public double DeviationAngle { get; set; }

        public TGPoint TopLeft { get; set; }

        public TGPoint TopRight { get; set; }

        public TGPoint BottomRight { get; set; }

        public TGPoint BottomLeft { get; set; }

        public TGPoint RotateBasePoint { get; set; }

        public TGPoint RotatePoint { get; set; }

        public double SwivelAngle { get; set; }

        public double TiltAngle { get; set; }

        public int GraphID { get; set; }
        public int LocationIndex { get; set; }

        /// <summary>
        /// Layout is a 4-byte type tag, the 8-byte centre, then TopLeft, TopRight, BottomRight and
        /// BottomLeft at 8 bytes each, 44 bytes in all. The corners are turned by -RotateAngle
        /// about the centre, so the stored frame is unrotated, and a null corner is written as (0,
        /// 0). The line, oval, polygon and curve classes append their data after these bytes.
        /// </summary>
        public virtual List<byte> GetBinaryData(double width, double height)
        {
            List<byte> binaryData = new List<byte>();
            SplitGraphType splitGraphType = GetSplitGraphType();
            binaryData.AddRange(BitConverter.GetBytes((uint)splitGraphType));
            binaryData.AddRange(CenterPoint.GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(TopLeft == null ? new TGPoint(0, 0) : TopLeft, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(TopRight == null ? new TGPoint(0,0) : TopRight, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(BottomRight == null ? new TGPoint(0, 0) : BottomRight, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(BottomLeft == null ? new TGPoint(0, 0) : BottomLeft, width, height, -RotateAngle).GetBinaryData());
            return binaryData;
        }
        public virtual void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            // Skips the 4-byte type tag, which GetSplitGraphFromBinaryData reads without advancing
            // index; the centre and corners come back as stored, still unrotated.
            index = index + 4;
            CenterPoint = new TGPoint();
            CenterPoint.LoadFromBinaryData(binaryData, ref index);
            TopLeft = new TGPoint();
            TopLeft.LoadFromBinaryData(binaryData, ref index);
            TopRight = new TGPoint();
            TopRight.LoadFromBinaryData(binaryData, ref index);
            BottomRight = new TGPoint();
            BottomRight.LoadFromBinaryData(binaryData, ref index);
            BottomLeft = new TGPoint();
            BottomLeft.LoadFromBinaryData(binaryData, ref index);
        }

        /// <summary>
        /// Reads the tag at offset 0 and returns null for any tag it does not map to a class. The
        /// base layout holds no RotateAngle, so the caller supplies the angle to turn the loaded
        /// points by. width and height must match the values used when writing, because rotation is
        /// done in pixel space.
        /// </summary>
        public static SplitGraph GetSplitGraphFromBinaryData(byte[] binaryData, double width, double height, double rotateAngle)
        {
            int index = 0;
            SplitGraphType type = (SplitGraphType)BitConverter.ToInt32(binaryData, index);
            SplitGraph splitGraph;
            switch(type)
            {
                case SplitGraphType.SPLIT_LINE:
                    splitGraph = new SplitGraphLine();
                    break;
                case SplitGraphType.SPLIT_OVAL:
                    splitGraph = new SplitGraphOval();
                    break;
                case SplitGraphType.SPLIT_GENERAL_POLYGON:
                    splitGraph = new SplitGraphGeneralPolygon();
                    break;
                case SplitGraphType.SPLIT_CURVE:
                    splitGraph = new SplitGraphCurve();
                    break;
                case SplitGraphType.SPLIT_HEART:
                    splitGraph = new SplitGraphHeart();
                    break;
                case SplitGraphType.SPLIT_MOON:
                    splitGraph = new SplitGraphMoon();
                    break;
                default:
                    return null;
            }

            // Loading must come first: Rotate reads CenterPoint, which is null in a freshly
            // constructed shape.
            splitGraph.LoadFromBinaryData(binaryData, ref index);
            splitGraph.Rotate(width, height, rotateAngle);

            return splitGraph;
        }

        /// <summary>
        /// Converts degrees to radians, scales the point and centre to pixels, rotates the offset
        /// about the centre and scales back, so a non-square frame keeps its true shape. Example:
        /// width 200, height 100, centre (0.5, 0.5) is pixel (100, 50); point (1, 0.5) is offset
        /// (100, 0); 90 degrees gives offset (0, 100), pixel (100, 150), returned as (0.5, 1.5).
        /// Results may fall outside 0 to 1.
        /// </summary>
        protected TGPoint RotatePointByCenter(TGPoint point, double width, double height, double rotateAngle)
        {
            rotateAngle = rotateAngle / 180 * Math.PI;
            double centerX = CenterPoint.X * width;
            double centerY = CenterPoint.Y * height;

            double pointXNormalized = point.X * width - centerX;
            double pointYNormalized = point.Y * height - centerY;

            double rx = pointXNormalized * Math.Cos(rotateAngle) - pointYNormalized * Math.Sin(rotateAngle);
            double ry = pointXNormalized * Math.Sin(rotateAngle) + pointYNormalized * Math.Cos(rotateAngle);
            return new TGPoint((rx + centerX) / width, (ry + centerY) / height);
        }

        /// <summary>
        /// Turns the four corners about CenterPoint; the centre itself stays put and RotateAngle is
        /// left unchanged.
        /// </summary>
        protected  virtual void Rotate(double width, double height, double rotateAngle)
        {
            TopLeft = RotatePointByCenter(TopLeft, width, height, rotateAngle);
            TopRight = RotatePointByCenter(TopRight, width, height, rotateAngle);
            BottomRight = RotatePointByCenter(BottomRight, width, height, rotateAngle);
            BottomLeft = RotatePointByCenter(BottomLeft, width, height, rotateAngle);
        }

        /// <summary>
        /// The four arguments are corners in pixels, and each stored result is divided by the
        /// sequence size. The centre is the midpoint of the TopLeft to BottomRight diagonal, and
        /// width and height are side lengths, so a tilted rectangle keeps its true sides rather
        /// than its bounding box.
        /// </summary>
        public virtual void Refresh(TGPoint topLeftPoint, TGPoint topRightPoint, TGPoint bottomLeftPoint, TGPoint bottomRightPoint, double sequenceWidth, double sequenceHeight)
        {
            CenterPoint = new TGPoint((topLeftPoint.X + bottomRightPoint.X) / 2 / sequenceWidth, (topLeftPoint.Y + bottomRightPoint.Y) / 2 / sequenceHeight);
            RectangeWidth = TGPoint.GetLengthBetweenTwoPoint(topLeftPoint, topRightPoint) / sequenceWidth;
            RectangeHeight = TGPoint.GetLengthBetweenTwoPoint(topLeftPoint, bottomLeftPoint) / sequenceHeight;
            TopLeft = new TGPoint(topLeftPoint.X / sequenceWidth, topLeftPoint.Y / sequenceHeight);
            TopRight = new TGPoint(topRightPoint.X / sequenceWidth, topRightPoint.Y / sequenceHeight);
            BottomLeft = new TGPoint(bottomLeftPoint.X / sequenceWidth, bottomLeftPoint.Y / sequenceHeight);
            BottomRight = new TGPoint(bottomRightPoint.X / sequenceWidth, bottomRightPoint.Y / sequenceHeight);
            // The Y value is divided by sequenceHeight, like the other points.
            RotateBasePoint = new TGPoint((topLeftPoint.X + topRightPoint.X) / 2 / sequenceWidth, (topLeftPoint.Y + topRightPoint.Y) / 2 / sequenceHeight);
            // The angle comes from the pixel-space vector from the centre to the top-edge
            // midpoint; RotatePoint lies 20 pixels beyond that midpoint along the same direction.
            System.Windows.Point centerPoint = new System.Windows.Point((topLeftPoint.X + bottomRightPoint.X) / 2, (topLeftPoint.Y + bottomRightPoint.Y) / 2);
            System.Windows.Point Base = new System.Windows.Point((topLeftPoint.X + topRightPoint.X) / 2, (topLeftPoint.Y + topRightPoint.Y) / 2);
            System.Windows.Vector sectionVector = Base - centerPoint;
            sectionVector.Normalize();
            RotatePoint = new TGPoint((Base.X + sectionVector.X * 20) / sequenceWidth, (Base.Y + sectionVector.Y * 20) / sequenceHeight);
            System.Windows.Vector baseVector = new System.Windows.Vector(0, -1);
            // Signed degrees from straight up, (0, -1) in y-down coordinates. Example: a top edge
            // facing up gives vector (0, -1) and angle 0; a top edge facing right gives (1, 0) and
            // angle 90.
            RotateAngle = System.Windows.Vector.AngleBetween(baseVector, sectionVector);
        }
    }

    /// <summary>
    /// Straight split between Point1 and Point2, serialized after the base frame as two more
    /// points, 60 bytes in all.
    /// </summary>
    [Serializable]
    public class SplitGraphLine : SplitGraph
    {
        public SplitGraphLine() { }
        public SplitGraphLine(SplitGraphLine other)
            :base(other)
        {
            Point1 = new TGPoint(other.Point1);
            Point2 = new TGPoint(other.Point2);
        }
        public override SplitGraphType GetSplitGraphType() => SplitGraphType.SPLIT_LINE;

        public TGPoint Point1 { get; set; }

        public TGPoint Point2 { get; set; }

        public override bool IsLineOrCurve() => true;

        /// <summary>
        /// Both points are turned by -RotateAngle like the corners, so they share the unrotated
        /// frame that loading expects before Rotate.
        /// </summary>
        public override List<byte> GetBinaryData(double width, double height)
        {
            List<byte> binaryData = base.GetBinaryData(width, height);
            binaryData.AddRange(RotatePointByCenter(Point1, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(Point2, width, height, -RotateAngle).GetBinaryData());
            return binaryData;
        }
        public override void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            base.LoadFromBinaryData(binaryData, ref index);
            Point1 = new TGPoint();
            Point1.LoadFromBinaryData(binaryData, ref index);
            Point2 = new TGPoint();
            Point2.LoadFromBinaryData(binaryData, ref index);
        }
        /// <summary>
        /// Adds the two line points to the base rotation so every stored point turns by the same
        /// angle.
        /// </summary>
        protected override void Rotate(double width, double height, double rotateAngle)
        {
            base.Rotate(width, height, rotateAngle);
            Point1 = RotatePointByCenter(Point1, width, height, rotateAngle);
            Point2 = RotatePointByCenter(Point2, width, height, rotateAngle);
        }
        public override SplitGraph Copy()
        {
            return new SplitGraphLine(this);
        }
    }

    /// <summary>
    /// Oval described by the half-axes RadiusX and RadiusY in normalized units.
    /// </summary>
    [Serializable]
    public class SplitGraphOval : SplitGraph
    {
        public SplitGraphOval() { }
        public SplitGraphOval(SplitGraphOval other)
            :base(other)
        {
            RadiusX = other.RadiusX;
            RadiusY = other.RadiusY; 
        }
        public override SplitGraphType GetSplitGraphType() => SplitGraphType.SPLIT_OVAL;

        public double RadiusX { get; set; }

        public double RadiusY { get; set; }

        public override bool IsLineOrCurve() => false;

        /// <summary>
        /// Appends RadiusX, RadiusY and RotateAngle as floats after the 44-byte frame, 56 bytes in
        /// all; this class keeps its own angle in the data.
        /// </summary>
        public override List<byte> GetBinaryData(double width, double height)
        {
            List<byte> binaryData = base.GetBinaryData(width, height);
            float tempData;
            tempData = (float)RadiusX;
            binaryData.AddRange(BitConverter.GetBytes(tempData));
            tempData = (float)RadiusY;
            binaryData.AddRange(BitConverter.GetBytes(tempData));
            tempData = (float)RotateAngle;
            binaryData.AddRange(BitConverter.GetBytes(tempData));
            return binaryData;
        }
        /// <summary>
        /// Restores RotateAngle from the data; the factory then still turns the corners by its own
        /// rotateAngle argument.
        /// </summary>
        public override void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            base.LoadFromBinaryData(binaryData, ref index);
            RadiusX = BitConverter.ToSingle(binaryData, index);
            index = index + 4;
            RadiusY = BitConverter.ToSingle(binaryData, index);
            index = index + 4;
            RotateAngle = BitConverter.ToSingle(binaryData, index);
            index = index + 4;
        }
        /// <summary>
        /// Only the corners turn; the radii are lengths and stay as they were.
        /// </summary>
        protected override void Rotate(double width, double height, double rotateAngle)
        {
            base.Rotate(width, height, rotateAngle);
        }
        /// <summary>
        /// The radii are half the top and left side lengths measured on the normalized corners set
        /// by base.Refresh. Example: pixel corners (0, 0), (200, 0) and (0, 100) in a 400 by 200
        /// sequence give TopLeft (0, 0), TopRight (0.5, 0) and BottomLeft (0, 0.5), so both radii
        /// are 0.25.
        /// </summary>
        public override void Refresh(TGPoint topLeftPoint, TGPoint topRightPoint, TGPoint bottomLeftPoint, TGPoint bottomRightPoint, double sequenceWidth, double sequenceHeight)
        {
            base.Refresh(topLeftPoint, topRightPoint, bottomLeftPoint, bottomRightPoint, sequenceWidth, sequenceHeight);
            RadiusX = Math.Sqrt((TopLeft.X - TopRight.X) * (TopLeft.X - TopRight.X) + (TopLeft.Y - TopRight.Y) * (TopLeft.Y - TopRight.Y)) / 2;
            RadiusY = Math.Sqrt((TopLeft.X - BottomLeft.X) * (TopLeft.X - BottomLeft.X) + (TopLeft.Y - BottomLeft.Y) * (TopLeft.Y - BottomLeft.Y)) / 2;
        }

        public override SplitGraph Copy()
        {
            return new SplitGraphOval(this);
        }
    }

    /// <summary>
    /// Free polygon whose vertices in PointList are normalized points that turn along with the
    /// frame.
    /// </summary>
    [Serializable]
    public class SplitGraphGeneralPolygon : SplitGraph
    {
        public SplitGraphGeneralPolygon() { }
        public SplitGraphGeneralPolygon(SplitGraphGeneralPolygon other)
            :base(other)
        {
            // Copies each point into a new TGPoint instance, so no point is shared with the
            // source.
            _pointList = other.PointList.ConvertAll(p => new TGPoint(p));
        }
        public override SplitGraphType GetSplitGraphType() => SplitGraphType.SPLIT_GENERAL_POLYGON;

        /// <summary>
        /// The list is created once and only its contents change; PointList exposes this same list,
        /// so callers edit vertices in place.
        /// </summary>
        private List<TGPoint> _pointList = new List<TGPoint>();
        public List<TGPoint> PointList => _pointList;

        public override bool IsLineOrCurve() => false;

        /// <summary>
        /// Writes a count of twice the vertex count, then each vertex turned by -RotateAngle.
        /// Example: 3 vertices store 6, and LoadFromBinaryData halves it back to 3, so both sides
        /// must keep this doubling.
        /// </summary>
        public override List<byte> GetBinaryData(double width, double height)
        {
            List<byte> binaryData = base.GetBinaryData(width, height);
            uint tempCount = (uint)(PointList.Count * 2);
            binaryData.AddRange(BitConverter.GetBytes(tempCount));
            foreach(TGPoint point in PointList)
            {
                binaryData.AddRange(RotatePointByCenter(point, width, height, -RotateAngle).GetBinaryData());
            }
            return binaryData;
        }
        public override void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            base.LoadFromBinaryData(binaryData, ref index);
            // Clears existing vertices so that loading replaces them rather than appending.
            PointList.Clear();
            uint count = BitConverter.ToUInt32(binaryData, index) / 2;
            index = index + 4;
            for (int i = 0; i < count; i++)
            {
                TGPoint point = new TGPoint();
                point.LoadFromBinaryData(binaryData, ref index);
                PointList.Add(point);
            }
        }
        /// <summary>
        /// Turns each vertex in place about the same centre as the corners.
        /// </summary>
        protected override void Rotate(double width, double height, double rotateAngle)
        {
            base.Rotate(width, height, rotateAngle);
            for (int i = 0; i < PointList.Count; i++)
            {
                PointList[i] = RotatePointByCenter(PointList[i], width, height, rotateAngle);
            }
        }
        /// <summary>
        /// Keeps vertices fixed relative to the frame while the frame moves, resizes or turns.
        /// First, with the old centre and angle, each vertex and the frame's TopLeft and
        /// BottomRight are turned back to unrotated, and the vertex is stored as a fraction of the
        /// unrotated box. Then base.Refresh sets the new frame, and the fractions are mapped into
        /// the new box and turned by the new RotateAngle.
        /// </summary>
        public override void Refresh(TGPoint topLeftPoint, TGPoint topRightPoint, TGPoint bottomLeftPoint, TGPoint bottomRightPoint, double sequenceWidth, double sequenceHeight)
        {
            TGPoint tempTopLeft = RotatePointByCenter(TopLeft, sequenceWidth, sequenceHeight, -RotateAngle);
            TGPoint tempBottomRight = RotatePointByCenter(BottomRight, sequenceWidth, sequenceHeight, -RotateAngle);
            double tempWidth= Math.Abs(tempTopLeft.X - tempBottomRight.X);
            double tempHeight= Math.Abs(tempTopLeft.Y - tempBottomRight.Y);
            // Example: an old unrotated box with TopLeft (0.2, 0.2) and BottomRight (0.6, 0.4)
            // turns vertex (0.4, 0.3) into fraction (0.5, 0.5).
            for (int i = 0; i < _pointList.Count; i++)
            {
                TGPoint tempPoint = RotatePointByCenter(_pointList[i], sequenceWidth, sequenceHeight, -RotateAngle);
                _pointList[i] = new TGPoint((tempPoint.X - tempTopLeft.X) / tempWidth, (tempPoint.Y - tempTopLeft.Y) / tempHeight);
            }
            // Must run between the two loops: the first loop needs the old CenterPoint and
            // RotateAngle, the second the new ones.
            base.Refresh(topLeftPoint, topRightPoint, bottomLeftPoint, bottomRightPoint, sequenceWidth, sequenceHeight);

            tempTopLeft = RotatePointByCenter(TopLeft, sequenceWidth, sequenceHeight, -RotateAngle);
            tempBottomRight = RotatePointByCenter(BottomRight, sequenceWidth, sequenceHeight, -RotateAngle);
            tempWidth = Math.Abs(tempTopLeft.X - tempBottomRight.X);
            tempHeight = Math.Abs(tempTopLeft.Y - tempBottomRight.Y);
            // Example: a new box with TopLeft (0, 0), BottomRight (1, 1) and angle 0 turns
            // fraction (0.5, 0.5) back into vertex (0.5, 0.5).
            for (int i = 0; i < _pointList.Count; i++)
            {
                TGPoint tempPoint = new TGPoint(_pointList[i].X* tempWidth + tempTopLeft.X, _pointList[i].Y * tempHeight + tempTopLeft.Y);
                _pointList[i] = RotatePointByCenter(tempPoint, sequenceWidth, sequenceHeight, RotateAngle);
            }
        }

        public override SplitGraph Copy()
        {
            return new SplitGraphGeneralPolygon(this);
        }
    }

    /// <summary>
    /// Curve split with two curve end points, two straight-line end points, a control point and a
    /// drag point.
    /// </summary>
    [Serializable]
    public class SplitGraphCurve : SplitGraph
    {
        public SplitGraphCurve() { }
        /// <summary>
        /// Unlike the base copy, each point here is copied only when present, so null points stay
        /// null.
        /// </summary>
        public SplitGraphCurve(SplitGraphCurve other)
            :base(other)
        {

            CurveEndPoint1 =  other.CurveEndPoint1 == null ? null : new TGPoint(other.CurveEndPoint1);
            CurveEndPoint2 =  other.CurveEndPoint2 == null ? null : new TGPoint(other.CurveEndPoint2);
            StraightLineEndPoint1 =  other.StraightLineEndPoint1 == null ? null : new TGPoint(other.StraightLineEndPoint1);
            StraightLineEndPoint2 =  other.StraightLineEndPoint2 == null ? null : new TGPoint(other.StraightLineEndPoint2);
            DragPoint =  other.DragPoint == null ? null : new TGPoint(other.DragPoint);
            ControlPoint =  other.ControlPoint == null ? null : new TGPoint(other.ControlPoint);
        }
        public override SplitGraphType GetSplitGraphType() => SplitGraphType.SPLIT_CURVE;

        public TGPoint CurveEndPoint1 { get; set; }

        public TGPoint CurveEndPoint2 { get; set; }

        public TGPoint StraightLineEndPoint1 { get; set; }

        public TGPoint StraightLineEndPoint2 { get; set; }

        public TGPoint DragPoint { get; set; }

        public TGPoint ControlPoint { get; set; }

        public override bool IsLineOrCurve() => true;

        /// <summary>
        /// Appends five points after the frame, 84 bytes in all; DragPoint is not written, so a
        /// shape loaded from this data has DragPoint null.
        /// </summary>
        public override List<byte> GetBinaryData(double width, double height)
        {
            List<byte> binaryData = base.GetBinaryData(width, height);
            binaryData.AddRange(RotatePointByCenter(CurveEndPoint1, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(CurveEndPoint2, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(StraightLineEndPoint1, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(StraightLineEndPoint2, width, height, -RotateAngle).GetBinaryData());
            binaryData.AddRange(RotatePointByCenter(ControlPoint, width, height, -RotateAngle).GetBinaryData());
            return binaryData;
        }
        public override void LoadFromBinaryData(byte[] binaryData, ref int index)
        {
            base.LoadFromBinaryData(binaryData, ref index);
            CurveEndPoint1 = new TGPoint();
            CurveEndPoint1.LoadFromBinaryData(binaryData, ref index);
            CurveEndPoint2 = new TGPoint();
            CurveEndPoint2.LoadFromBinaryData(binaryData, ref index);
            StraightLineEndPoint1 = new TGPoint();
            StraightLineEndPoint1.LoadFromBinaryData(binaryData, ref index);
            StraightLineEndPoint2 = new TGPoint();
            StraightLineEndPoint2.LoadFromBinaryData(binaryData, ref index);
            ControlPoint = new TGPoint();
            ControlPoint.LoadFromBinaryData(binaryData, ref index);
        }
        /// <summary>
        /// DragPoint is not turned with the other points.
        /// </summary>
        protected override void Rotate(double width, double height, double rotateAngle)
        {
            base.Rotate(width, height, rotateAngle);
            CurveEndPoint1 = RotatePointByCenter(CurveEndPoint1, width, height, rotateAngle);
            CurveEndPoint2 = RotatePointByCenter(CurveEndPoint2, width, height, rotateAngle);
            StraightLineEndPoint1 = RotatePointByCenter(StraightLineEndPoint1, width, height, rotateAngle);
            StraightLineEndPoint2 = RotatePointByCenter(StraightLineEndPoint2, width, height, rotateAngle);
            ControlPoint = RotatePointByCenter(ControlPoint, width, height, rotateAngle);
        }

        public override SplitGraph Copy()
        {
            return new SplitGraphCurve(this);
        }
    }
}
