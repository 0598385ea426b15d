/*
 * A serializable sequence command that carries one split-screen shape and its index, and adds two
 * helpers: one adds a track for each location after a given one and copies filters onto it, the
 * other measures a shape's corner rectangle in pixels. Its command flags are all false and it
 * names IMotifySplitGraphCommand as its public type.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class MotifySplitGraphCommand : BaseSplitGraphCommand, IMotifySplitGraphCommand
{
    private int _motifyGraphIndex;
    private SplitGraph _motifyGraph;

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
        return typeof(IMotifySplitGraphCommand);
    }

    /// <summary>
    /// Runs i from |locationIndex|+1 to locationCount, each time adding a track at dstTrackIndex,
    /// advancing *srcTrackIndex by one and copying filters from that source with location i,
    /// negated when locationIndex is negative. Example: locationIndex -2, locationCount 4,
    /// *srcTrackIndex 5 copies from 6 with -3 and from 7 with -4, leaving 7. A failed step returns
    /// false at once, keeping earlier tracks and the advanced index.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool AddTrackAndCopyFilters(SequenceHandle* iSequence, int* srcTrackIndex, int dstTrackIndex, int graphID,
        int locationIndex, int locationCount)
    {
        if (locationIndex == 0 || locationCount == 0)
        {
            return false;
        }

        bool positiveIndex = locationIndex > 0;
        for (int i = Math.Abs(locationIndex) + 1; i <= locationCount; i++)
        {
            if (!AddTrack(iSequence, (uint)dstTrackIndex))
            {
                return false;
            }

            (*srcTrackIndex)++;
            int srcTrack = *srcTrackIndex;
            int locationNumber = (!positiveIndex) ? (-i) : i;
            if (!CopyFilterList(iSequence, (uint)srcTrack, (uint)dstTrackIndex, graphID, locationNumber))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Scales the normalized corners by the frame size, then takes the TopLeft–TopRight distance as
    /// width and the TopRight–BottomRight distance as height, so a rotated rectangle keeps its side
    /// lengths. Example: (0.1,0.2), (0.6,0.2), (0.6,0.7) in 1920×1080 give 960 and 540. A null
    /// shape leaves both outputs unwritten.
    /// </summary>
    public unsafe void GetSplitGraphRectangleWidthAndHeight(SplitGraph splitGraph, double sequenceWidth,
        double sequenceHeight, double* rectangleWidth, double* rectangleHeight)
    {
        if (splitGraph != null)
        {
            Point topLeft = new Point(splitGraph.TopLeft.X * sequenceWidth, splitGraph.TopLeft.Y * sequenceHeight);
            Point topRight = new Point(splitGraph.TopRight.X * sequenceWidth, splitGraph.TopRight.Y * sequenceHeight);
            Point bottomRight = new Point(splitGraph.BottomRight.X * sequenceWidth,
                splitGraph.BottomRight.Y * sequenceHeight);
            Vector vector = topLeft - topRight;
            *rectangleWidth = vector.Length;
            vector = topRight - bottomRight;
            *rectangleHeight = vector.Length;
        }
    }

    public virtual int MotifyGraphIndex
    {
        set
        {
            _motifyGraphIndex = value;
        }
    }

    public virtual SplitGraph MotifyGraph
    {
        set
        {
            _motifyGraph = value;
        }
    }
}
