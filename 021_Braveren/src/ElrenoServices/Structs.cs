using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Holds timeline data for a single scene identified by SubId.
    /// </summary>
    public class SceneInfo
    {
        public MTime Start;
        public UInt32 SubId;
        public bool IsHidden;
        public bool IsUnused;
    }

    /// <summary>
    /// SubClipInfo is a spatial type holding SubclipIndex and timeline range for BeatDetector usage.
    /// </summary>
    public class SubClipInfo
    {
       /// <summary>
       /// mark in position of given SubclipIndex.
       /// </summary>
        public MTime MarkIn;
        /// <summary>
        /// duration of given SubclipIndex.
        /// </summary>
        public MTime MarkDuration;
        /// <summary>
        /// Unique number of given SubclipIndex 
        /// </summary>
        public UInt32 SubId;
    }

    /// <summary>
    /// CollectionIDPath is a list of unsigned integers defining a section of a selected document.
    /// </summary>
    public class CollectionIDPath : System.Collections.Generic.List<UInt32>
    {
    }
}
