/*
 * Holds a slip, slide or rolling drag mode, a track and clip index, and start, end and shift
 * times, all as plain settable properties.
 */
using System;

namespace Braveren.TaltaNia
{
    public class DragRect_34Point
    {
        public enum DragRect_34Point_Type
        {
            Slip = 0,
            Slide,
            Rolling
        };

        public bool Enable { get; set; }

        public DragRect_34Point_Type DragType { get; set; }

        public UInt32 TrackIndex { get; set; }

        public UInt32 ClipIndex { get; set; }

        public MTime StartTime { get; set; }

        public MTime EndTime { get; set; }

        public MTime Shift { get; set; }
    }
}
