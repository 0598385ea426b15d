using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class ReCalcSplitGraphCommand : BaseSplitGraphCommand, IReCalcSplitGraphCommand
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override string Name
    {
        get
        {
            return "\"\"";
        }
    }

    public override string Description
    {
        get
        {
            return "\"\"";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(IReCalcSplitGraphCommand);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    /// <summary>
    /// The area that holds the point (normalized to the frame): its outline and the track whose
    /// shape it is; false when no shape of the sequence holds it.
    /// </summary>
    public virtual unsafe bool GetAreaByPoint(IDocument document, ID id, TGPoint pt, ref List<TGPoint> rec, ref UInt32 uTrackIndex)
    {
        SequenceHandle* iSequence = GetSequenceHandle(id);
        if (iSequence == null || pt == null)
        {
            return false;
        }
        InitWidthAndHeight(iSequence);
        foreach (KeyValuePair<uint, SplitGraph> entry in Module1.GetSplitGraphs(iSequence, _currentTime))
        {
            List<TGPoint> area = GetArea(entry.Value);
            if (IsPointInPolygon(pt, area, _sequenceWidth, _sequenceHeight))
            {
                rec = area;
                uTrackIndex = entry.Key;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The outline of the area of the track's shape; false when the track has none.
    /// </summary>
    public virtual unsafe bool GetAreaByTrackIndex(IDocument document, ID id, UInt32 uTrackIndex, ref List<TGPoint> rec)
    {
        SequenceHandle* iSequence = GetSequenceHandle(id);
        if (iSequence == null)
        {
            return false;
        }
        foreach (KeyValuePair<uint, SplitGraph> entry in Module1.GetSplitGraphs(iSequence, _currentTime))
        {
            if (entry.Key == uTrackIndex)
            {
                rec = GetArea(entry.Value);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the point lies inside the polygon (both normalized), measured in the frame's pixels
    /// of the given width and height: a ray from the point crosses the edges an odd number of
    /// times.
    /// </summary>
    public virtual bool IsPointInPolygon(TGPoint point, List<TGPoint> polygon, double width, double height)
    {
        if (point == null || polygon == null || polygon.Count < 3)
        {
            return false;
        }
        double x = point.X * width;
        double y = point.Y * height;
        bool inside = false;
        for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
        {
            double xi = polygon[i].X * width, yi = polygon[i].Y * height;
            double xj = polygon[j].X * width, yj = polygon[j].Y * height;
            if ((yi > y) != (yj > y) && x < (xj - xi) * (y - yi) / (yj - yi) + xi)
            {
                inside = !inside;
            }
        }
        return inside;
    }

    /// <summary>
    /// Marks the sequence's split shapes as being edited or not.
    /// </summary>
    public virtual unsafe bool SetIsEditing(ref IDocument document, ID id, bool isEditing)
    {
        return Module1.SetSplitGraphEditing(GetSequenceHandle(id), isEditing);
    }

    /// <summary>
    /// The shape with the graph id at the time; false (and null) when the sequence has none.
    /// </summary>
    public virtual unsafe bool GetSplitGraphAtCurrentTime(IDocument document, ID id, int graphID, MTime currentTime, MTime duration, ref SplitGraph pSplitGraph)
    {
        _currentTime = currentTime;
        _duration = duration;
        SequenceHandle* iSequence = GetSequenceHandle(id);
        pSplitGraph = null;
        if (iSequence == null)
        {
            return false;
        }
        foreach (KeyValuePair<uint, SplitGraph> entry in Module1.GetSplitGraphs(iSequence, currentTime))
        {
            if (entry.Value.GraphID == graphID)
            {
                pSplitGraph = entry.Value;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the shape reaches off the sequence's frame.
    /// </summary>
    public virtual unsafe bool IsExternSplitGraph(IDocument document, ID id, SplitGraph splitGraph)
    {
        SequenceHandle* iSequence = GetSequenceHandle(id);
        if (iSequence == null || splitGraph == null)
        {
            return false;
        }
        return new SplitGraphImpl(_sequenceWidth, _sequenceHeight).IsExternSplitGraph(splitGraph);
    }

    // A general polygon's area is its points; any other shape's is its four corners.
    private static List<TGPoint> GetArea(SplitGraph graph)
    {
        SplitGraphGeneralPolygon polygon = graph as SplitGraphGeneralPolygon;
        if (polygon != null && polygon.PointList != null)
        {
            return new List<TGPoint>(polygon.PointList);
        }
        List<TGPoint> corners = new List<TGPoint> { graph.TopLeft, graph.TopRight, graph.BottomRight, graph.BottomLeft };
        corners.RemoveAll(corner => corner == null);
        return corners;
    }

    public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    public virtual MTime CurrentTime
    {
        set { _currentTime = value; }
    }

    public virtual MTime Duration
    {
        set { _duration = value; }
    }

    public virtual bool DynamicSplitScreenFeatureEnable
    {
        set { _dynamicSplitScreenFeatureEnable = value; }
    }
}
