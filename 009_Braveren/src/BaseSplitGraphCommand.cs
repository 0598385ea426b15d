/*
 * Shared base of the split-screen shape commands: it keeps the frame size, current time and other
 * edit state, hit-tests a point against each shape kind, and stretches line and curve shapes until
 * their ends leave the frame. A hit test picks a contour test by the shape's concrete type, and
 * every test works in normalized frame coordinates. Curved outlines are checked by sampling Bezier
 * arcs. Engine access goes through Module1 and NativeEdit. The overloads without a time read
 * _currentTime, so CurrentTime should be set before them, and InitWidthAndHeight supplies the
 * frame size that SplitGraphImpl measures with.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;

[Serializable]
internal abstract class BaseSplitGraphCommand : BaseSequenceCommand, IBaseSplitGraphCommand
{
    /// <summary>
    /// Frame width and height in pixels, filled by InitWidthAndHeight and passed to SplitGraphImpl;
    /// 0 until then.
    /// </summary>
    protected float _sequenceWidth;
    protected float _sequenceHeight;
    protected double _frameLength;
    /// <summary>
    /// Grows by one per AddInsertInfo call; duplicates are kept and nothing here removes entries.
    /// </summary>
    protected List<RecordInsertInfo> _insertInfos = new List<RecordInsertInfo>();
    protected int _curEditGraph;
    /// <summary>
    /// Time used by the ApplySplitGraphEffect and GetSplitGraph overloads that take no time; set
    /// through CurrentTime.
    /// </summary>
    protected MTime _currentTime;
    protected MTime _duration;
    protected bool _dynamicSplitScreenFeatureEnable;
    protected int[] SplitGraphKeyFramesIDs;
    /// <summary>
    /// Ids that IsPipSyncWithSplitShape compares; it must be assigned before that call, because a
    /// null array makes its foreach throw.
    /// </summary>
    protected int[] PropertyKeyFramesIDs;

    /// <summary>
    /// Stretches a shape so its edges reach past the frame, unless SplitGraphImpl, built from the
    /// current frame size, already judges it external; it returns true on every path. A line is
    /// extended directly. A curve whose DragPoint lies on the segment between its two curve ends
    /// counts as straight: a temporary line over those ends is extended, and the straight-line ends
    /// get new points at the curve ends' coordinates as read after that extension. Any other curve
    /// has its straight parts pushed away from the control point. Other shape kinds are left as
    /// they are.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool RecalculateLineLocation(SequenceHandle* iSequence, SplitGraph graph)
    {
        ResDebug.wPrintf(823u, 2u,
            "SplitGraphCommand-----------BaseSplitGraphCommand::RecalculateLineLocation\n");
        SplitGraphImpl splitGraphImpl = new SplitGraphImpl(_sequenceWidth, _sequenceHeight);
        if (splitGraphImpl.IsExternSplitGraph(graph))
        {
            return true;
        }

        SplitGraphLine splitGraphLine = graph as SplitGraphLine;
        if (null != splitGraphLine)
        {
            ExtendLine(iSequence, splitGraphLine);
        }
        else
        {
            SplitGraphCurve testCurve = graph as SplitGraphCurve;
            if (null != testCurve)
            {
                SplitGraphLine testLin;
                testLin = new SplitGraphLine();
                testLin.Point1 = testCurve.CurveEndPoint1;
                testLin.Point2 = testCurve.CurveEndPoint2;
                testLin.CenterPoint = testCurve.CenterPoint;
                if (IsPointInLineContour(testCurve.DragPoint, testLin))
                {
                    ExtendLine(iSequence, testLin);
                    testCurve.StraightLineEndPoint1 = new TGPoint(testCurve.CurveEndPoint1.X, testCurve.CurveEndPoint1.Y);
                    testCurve.StraightLineEndPoint2 = new TGPoint(testCurve.CurveEndPoint2.X, testCurve.CurveEndPoint2.Y);
                }
                else
                {
                    ExtendCurve(iSequence, testCurve);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Tests line, oval, general polygon, curve, heart and moon in that order; a null shape or any
    /// other kind gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInGraphContour(TGPoint point, SplitGraph graph)
    {
        SplitGraphLine splitLine = graph as SplitGraphLine;
        if (null != splitLine)
        {
            return IsPointInLineContour(point, splitLine);
        }
        else
        {
            SplitGraphOval splitOval = graph as SplitGraphOval;
            if (null != splitOval)
            {
                return IsPointInOvalContour(point, splitOval);
            }
            else
            {
                SplitGraphGeneralPolygon splitGeneralPolygon =
                    graph as SplitGraphGeneralPolygon;
                if (null != splitGeneralPolygon)
                {
                    return IsPointInGeneralPolygonContour(point, splitGeneralPolygon);
                }
                else
                {
                    SplitGraphCurve splitCurve = graph as SplitGraphCurve;
                    if (null != splitCurve)
                    {
                        return IsPointInCurveContour(point, splitCurve);
                    }
                    else
                    {
                        SplitGraphHeart splitHeart = graph as SplitGraphHeart;
                        if (null != splitHeart)
                        {
                            return IsPointInHeartContour(point, splitHeart);
                        }
                        else
                        {
                            SplitGraphMoon splitMoon = graph as SplitGraphMoon;
                            if (null != splitMoon)
                            {
                                return IsPointInMoonContour(point, splitMoon);
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Takes the cosine of the angle at the point between the vectors to Point1 and to Point2; the
    /// point lies on the segment between them when that angle is 180°, so the cosine must be within
    /// 0.00001 of -1. Example: ends (0,0) and (1,0), point (0.5,0): vectors (-0.5,0) and (0.5,0),
    /// cosine -0.25/0.25 = -1, a hit. A point equal to either end divides zero by zero, giving NaN,
    /// so it is never a hit.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInLineContour(TGPoint point, SplitGraphLine line)
    {
        double dx1 = line.Point1.X - point.X;
        double dy1 = line.Point1.Y - point.Y;
        double dx2 = line.Point2.X - point.X;
        double dy2 = line.Point2.Y - point.Y;
        bool result = Math.Abs((dy2 * dy1 + dx2 * dx1) / Math.Sqrt(Math.Pow(dy1, 2.0) + Math.Pow(dx1, 2.0)) / Math.Sqrt(Math.Pow(dy2, 2.0) + Math.Pow(dx2, 2.0)) +
                               1.0) < 0.00001;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Rotates the point about the origin by RotateAngle degrees, then checks the ellipse equation
    /// ((x-cx)/RadiusX)² + ((y-cy)/RadiusY)² = 1 around CenterPoint within 0.005, so only points
    /// near the outline count, not those inside it. Example: angle 0, center (0.5,0.5), radii 0.25
    /// and 0.2, point (0.75,0.5): 1² + 0² - 1 = 0, a hit.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInOvalContour(TGPoint point, SplitGraphOval oval)
    {
        double radians = oval.RotateAngle * 3.1415926535897931 / 180.0;
        double cos = Math.Cos(radians);
        double x = point.X;
        double sin = Math.Sin(radians);
        double y = point.Y;
        double xTerm = x * cos - y * sin;
        double yTerm = sin * x + y * cos;
        double offset = xTerm - oval.CenterPoint.X;
        xTerm = offset / oval.RadiusX;
        offset = yTerm - oval.CenterPoint.Y;
        bool result = Math.Abs(Math.Pow(offset / oval.RadiusY, 2.0) + Math.Pow(xTerm, 2.0) - 1.0) < 0.005;
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Tests each edge, including the closing edge from the last point back to the first through
    /// the modulo; an empty list gives false, and a single point makes a zero-length edge that
    /// IsPointInLineContour never hits.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInGeneralPolygonContour(TGPoint point, SplitGraphGeneralPolygon gp)
    {
        for (int i = 0; i < gp.PointList.Count; i++)
        {
            int next = (i + 1) % gp.PointList.Count;
            SplitGraphLine splitLine = new SplitGraphLine();
            splitLine.Point1 = gp.PointList[i];
            splitLine.Point2 = gp.PointList[next];
            if (IsPointInLineContour(point, splitLine))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The outline is two straight pieces, each from a curve end to its straight-line end, plus the
    /// quadratic Bezier from CurveEndPoint1 to CurveEndPoint2 with ControlPoint as its control; one
    /// temporary line object serves both pieces.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInCurveContour(TGPoint point, SplitGraphCurve curve)
    {
        SplitGraphLine splitGraphLine = new SplitGraphLine();
        splitGraphLine.Point1 = curve.CurveEndPoint1;
        splitGraphLine.Point2 = curve.StraightLineEndPoint1;
        if (IsPointInLineContour(point, splitGraphLine))
        {
            return true;
        }

        splitGraphLine.Point1 = curve.CurveEndPoint2;
        splitGraphLine.Point2 = curve.StraightLineEndPoint2;
        if (IsPointInLineContour(point, splitGraphLine))
        {
            return true;
        }

        return IsPointInQuadraticBezier(point, curve.CurveEndPoint1, curve.ControlPoint,
            curve.CurveEndPoint2);
    }

    /// <summary>
    /// The outline is two cubic Beziers sharing StartPoint and EndPoint, one with the left and one
    /// with the right control pair; a hit on either counts.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInHeartContour(TGPoint point, SplitGraphHeart heart)
    {
        if (IsPointInCubicBezier(point, heart.StartPoint, heart.LeftControlPointUp, heart.LeftControlPointBottom, heart.EndPoint))
        {
            return true;
        }

        return IsPointInCubicBezier(point, heart.StartPoint, heart.RightControlPointUp, heart.RightControlPointBottom, heart.EndPoint);
    }

    /// <summary>
    /// Same as the heart test, using the moon's two control pairs.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInMoonContour(TGPoint point, SplitGraphMoon moon)
    {
        if (IsPointInCubicBezier(point, moon.StartPoint, moon.ControlPoint1_Start, moon.ControlPoint1_End, moon.EndPoint))
        {
            return true;
        }

        return IsPointInCubicBezier(point, moon.StartPoint, moon.ControlPoint2_Start, moon.ControlPoint2_End, moon.EndPoint);
    }

    /// <summary>
    /// Writes the shape at _currentTime, so CurrentTime must be set first or the default MTime is
    /// used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool ApplySplitGraphEffect(SequenceHandle* iSequence, uint uTrackIndex, SplitGraph splitGraph)
    {
        return ApplySplitGraphEffect(iSequence, uTrackIndex, splitGraph, _currentTime);
    }

    protected unsafe SplitGraph GetSplitGraph(SequenceHandle* iSequence, uint trackIndex, int graphID)
    {
        return GetSplitGraph(iSequence, trackIndex, graphID, _currentTime);
    }

    /// <summary>
    /// Compares the clip's own picture-in-picture values with those that fit the track's current
    /// shape (null graph) at the same time. Every id in PropertyKeyFramesIDs except 6 must be in
    /// both dictionaries and differ by at most 0.001; a missing id, a larger gap or a null
    /// dictionary gives false, and an empty id array gives true. Example: 0.5 against 0.5009
    /// passes, 0.5 against 0.502 fails.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool IsPipSyncWithSplitShape(SequenceHandle* iSequence, uint uTrackIndex, uint uClipIndex, MTime time)
    {
        Dictionary<int, double> pipPropertyValue = GetPipPropertyValue(iSequence, uTrackIndex, uClipIndex, time);
        if (pipPropertyValue == null)
        {
            return false;
        }

        Dictionary<int, double> pipPropertyValue2 =
            GetPipPropertyValue(iSequence, uTrackIndex, time, null);
        if (pipPropertyValue2 == null)
        {
            return false;
        }

        foreach (int pipEffectPropertyKeyFrame in PropertyKeyFramesIDs)
        {
            if (pipEffectPropertyKeyFrame == 6)
            {
                continue;
            }

            if (pipPropertyValue.ContainsKey(pipEffectPropertyKeyFrame) &&
                pipPropertyValue2.ContainsKey(pipEffectPropertyKeyFrame))
            {
                double clipValue = pipPropertyValue[pipEffectPropertyKeyFrame];
                double shapeValue = pipPropertyValue2[pipEffectPropertyKeyFrame];
                if (Math.Abs(clipValue - shapeValue) > 0.001)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// Copies the values that fit the track's current shape onto the clip; false when none come
    /// back, otherwise whatever ApplyPip reports.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool SyncPipWithSplitShape(SequenceHandle* iSequence, uint uTrackIndex, uint uClipIndex, MTime time)
    {
        Dictionary<int, double> pipPropertyValue = GetPipPropertyValue(iSequence, uTrackIndex,
            time, null);
        if (pipPropertyValue == null)
        {
            return false;
        }

        return ApplyPip(iSequence, uTrackIndex, uClipIndex,
            pipPropertyValue, time);
    }

    /// <summary>
    /// Scales the Point2-to-Point1 vector to a step of length 0.0001, pushes Point1 outward by that
    /// step and Point2 by its reverse, then sets CenterPoint to the new midpoint. Example: Point1
    /// (0.6,0.5), Point2 (0.4,0.5): vector (0.2,0), step (0.0001,0), so Point1 moves right and
    /// Point2 left. Coincident ends give length 0 and a NaN step, which
    /// ExtendPointWithDirectionVector ignores, so only the center is updated.
    /// </summary>
    private unsafe void ExtendLine(SequenceHandle* iSequence, SplitGraphLine line)
    {
        TGPoint tGPoint = new TGPoint();
        tGPoint.X = line.Point1.X - line.Point2.X;
        tGPoint.Y = line.Point1.Y - line.Point2.Y;
        double dx;
        double length;
        dx = tGPoint.X;
        length = Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(tGPoint.Y, 2.0));
        tGPoint.X = (dx * 0.0001) / length;
        tGPoint.Y = tGPoint.Y * 0.0001 / length;
        ExtendPointWithDirectionVector(iSequence, line.Point1, tGPoint);
        tGPoint.X = tGPoint.X * -1.0;
        tGPoint.Y = tGPoint.Y * -1.0;
        ExtendPointWithDirectionVector(iSequence, line.Point2, tGPoint);
        // Taken after both ends have moved, so the center matches the extended line.
        double x = (line.Point2.X + line.Point1.X) * 0.5;
        line.CenterPoint.X = x;
        double y = (line.Point1.Y + line.Point2.Y) * 0.5;
        line.CenterPoint.Y = y;
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Each straight-line end is pushed outward by a 0.0001 step pointing from ControlPoint toward
    /// the matching curve end, but only when that end lies within 0..1 on both axes; an end already
    /// outside, or a curve end equal to the control point (NaN step), stays where it is.
    /// </summary>
    private unsafe void ExtendCurve(SequenceHandle* iSequence, SplitGraphCurve curve)
    {
        TGPoint tGPoint = new TGPoint();
        tGPoint.X = curve.CurveEndPoint1.X - curve.ControlPoint.X;
        tGPoint.Y = curve.CurveEndPoint1.Y - curve.ControlPoint.Y;
        double dx;
        double length;
        dx = tGPoint.X;
        length = Math.Sqrt(Math.Pow(dx, 2.0) + Math.Pow(tGPoint.Y, 2.0));
        tGPoint.X = (dx * 0.0001) / length;
        tGPoint.Y = tGPoint.Y * 0.0001 / length;
        if (curve.StraightLineEndPoint1.X >= 0.0 && curve.StraightLineEndPoint1.X <= 1.0 &&
            curve.StraightLineEndPoint1.Y >= 0.0 && curve.StraightLineEndPoint1.Y <= 1.0)
        {
            ExtendPointWithDirectionVector(iSequence, curve.StraightLineEndPoint1, tGPoint);
        }

        tGPoint.X = curve.CurveEndPoint2.X - curve.ControlPoint.X;
        tGPoint.Y = curve.CurveEndPoint2.Y - curve.ControlPoint.Y;
        dx = tGPoint.X;
        length = Math.Sqrt(Math.Pow(tGPoint.Y, 2.0) + Math.Pow(dx, 2.0));
        tGPoint.X = (dx * 0.0001) / length;
        tGPoint.Y = tGPoint.Y * 0.0001 / length;
        if (curve.StraightLineEndPoint2.X >= 0.0 && curve.StraightLineEndPoint2.X <= 1.0 &&
            curve.StraightLineEndPoint2.Y >= 0.0 && curve.StraightLineEndPoint2.Y <= 1.0)
        {
            ExtendPointWithDirectionVector(iSequence, curve.StraightLineEndPoint2, tGPoint);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Appends without checks, so null and repeated entries are kept; always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool AddInsertInfo(RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnIsInitialized()
    {
        return true;
    }

    public virtual MTime CurrentTime
    {
        set
        {
            _currentTime = value;
        }
    }

    public virtual MTime Duration
    {
        set
        {
            _duration = value;
        }
    }

    public virtual bool DynamicSplitScreenFeatureEnable
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            _dynamicSplitScreenFeatureEnable = value;
        }
    }
    /// <summary>
    /// How near to an arc a point must lie, in units of the frame (0..1), to count as on it.
    /// </summary>
    private const double BezierHitTolerance = 0.005;
    /// <summary>
    /// 1000 steps give 1001 samples at t = 0, 0.001, ... 1; a point is a hit only if some sample,
    /// not just some part of the arc between samples, lies within the tolerance.
    /// </summary>
    private const int BezierSamples = 1000;

    /// <summary>
    /// Evaluates B(t) = u²p0 + 2utp1 + t²p2 at each sample and stops at the first one within
    /// BezierHitTolerance. Example: p0 (0,0), p1 (0.5,0), p2 (1,0): t = 0.5 gives (0.5,0), the
    /// nearest sample to (0.5,0.004) and (0.5,0.006), so the first hits and the second does not.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInQuadraticBezier(TGPoint point, TGPoint p0, TGPoint p1, TGPoint p2)
    {
        for (int i = 0; i <= BezierSamples; i++)
        {
            double t = (double)i / BezierSamples;
            double u = 1.0 - t;
            double x = u * u * p0.X + 2.0 * u * t * p1.X + t * t * p2.X;
            double y = u * u * p0.Y + 2.0 * u * t * p1.Y + t * t * p2.Y;
            if (Math.Sqrt(Math.Pow(x - point.X, 2.0) + Math.Pow(y - point.Y, 2.0)) <= BezierHitTolerance)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same sampling with u³p0 + 3u²tp1 + 3ut²p2 + t³p3; t = 0 and t = 1 give p0 and p3 exactly, so
    /// a point on either end always hits.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsPointInCubicBezier(TGPoint point, TGPoint p0, TGPoint p1, TGPoint p2, TGPoint p3)
    {
        for (int i = 0; i <= BezierSamples; i++)
        {
            double t = (double)i / BezierSamples;
            double u = 1.0 - t;
            double x = u * u * u * p0.X + 3.0 * u * u * t * p1.X + 3.0 * u * t * t * p2.X + t * t * t * p3.X;
            double y = u * u * u * p0.Y + 3.0 * u * u * t * p1.Y + 3.0 * u * t * t * p2.Y + t * t * t * p3.Y;
            if (Math.Sqrt(Math.Pow(x - point.X, 2.0) + Math.Pow(y - point.Y, 2.0)) <= BezierHitTolerance)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves the point step by step along the direction until it leaves the frame (0..1 on both
    /// axes), so that the shape's edge reaches the frame border. A zero or undefined direction
    /// leaves the point where it is.
    /// </summary>
    private unsafe void ExtendPointWithDirectionVector(SequenceHandle* iSequence, TGPoint point, TGPoint direction)
    {
        // A zero step would never move the point, so the loop below could not end; NaN steps come
        // from scaling a zero-length vector in ExtendLine and ExtendCurve.
        if ((direction.X == 0.0 && direction.Y == 0.0) || double.IsNaN(direction.X) || double.IsNaN(direction.Y))
        {
            return;
        }

        // The point ends at the first step that TGPoint.IsExternPoint accepts, just past the
        // border rather than exactly on it.
        while (!TGPoint.IsExternPoint(point))
        {
            point.X += direction.X;
            point.Y += direction.Y;
        }
    }

    /// <summary>
    /// The sequence's frame size and frame length, in which the shapes are measured; they stay as
    /// they are when the sequence reports no video.
    /// </summary>
    protected unsafe void InitWidthAndHeight(SequenceHandle* iSequence)
    {
        VideoSourceInfo info;
        using (rtiGetResolution resolution = new rtiGetResolution((ChannelHandle*)iSequence))
        {
            if (!resolution.GetVideoSourceInfo(MTime.Zero, out info))
            {
                return;
            }
        }
        // A missing pixel count becomes 0 instead of keeping the earlier size; the query was made
        // at time zero.
        _sequenceWidth = info.VideoFormat.PixelX ?? 0u;
        _sequenceHeight = info.VideoFormat.PixelY ?? 0u;
        _frameLength = info.VideoFormat.FrameLength.Seconds;
    }

    /// <summary>
    /// The sequence object that a query names by its document and object id; null for another id.
    /// </summary>
    protected static unsafe SequenceHandle* GetSequenceHandle(ID id)
    {
        NGID ngid = id as NGID;
        return ngid == null ? null : (SequenceHandle*)Module1.GetDocumentObject(ngid.DocId, ngid.ObjPath);
    }

    // The split-screen shapes and picture-in-picture values of a track are the engine's.
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool ApplySplitGraphEffect(SequenceHandle* iSequence, uint uTrackIndex, SplitGraph splitGraph, MTime time)
    {
        return Module1.SetSplitGraph(iSequence, uTrackIndex, splitGraph, time);
    }

    protected unsafe SplitGraph GetSplitGraph(SequenceHandle* iSequence, uint trackIndex, int graphID, MTime time)
    {
        return Module1.GetSplitGraph(iSequence, trackIndex, graphID, time);
    }

    protected unsafe Dictionary<int, double> GetPipPropertyValue(SequenceHandle* iSequence, uint uTrackIndex, uint uClipIndex, MTime time)
    {
        return Module1.GetPipValues(iSequence, uTrackIndex, uClipIndex, time);
    }

    /// <summary>
    /// The picture-in-picture values that fit the track's split shape (null: its current one).
    /// </summary>
    protected unsafe Dictionary<int, double> GetPipPropertyValue(SequenceHandle* iSequence, uint uTrackIndex, MTime time, SplitGraph graph)
    {
        return Module1.GetPipValuesForShape(iSequence, uTrackIndex, time, graph);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool ApplyPip(SequenceHandle* iSequence, uint uTrackIndex, uint uClipIndex, Dictionary<int, double> values, MTime time)
    {
        return Module1.SetPipValues(iSequence, uTrackIndex, uClipIndex, values, time);
    }

    /// <summary>
    /// Forwards this command and the sequence to NativeEdit.Apply and returns its result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool AddTrack(SequenceHandle* iSequence, uint trackIndex)
    {
        return NativeEdit.Apply(this, iSequence);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected unsafe bool CopyFilterList(SequenceHandle* iSequence, uint srcTrackIndex, uint dstTrackIndex, int graphID, int locationIndex)
    {
        return NativeEdit.Apply(this, iSequence);
    }
}
