using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia.Base;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for combining subrecord.
    /// </summary>
    /// <remarks>
    /// Subclips are combined by considering separately those referenced by
    /// sub-records in a sub-records folder, calculating contiguous sets, and 
    /// creating a new sub-record with a single subclip in place of each such 
    /// contiguous set.
    /// </remarks>
    [Serializable]
    class AssetDbCombineSubClipsCmd : AssetDbRecordBaseCmd, IAssetDbCombineSubClipsCmd
    {
        /// <summary>
        /// Construct an AssetDbCombineSubClipsCmd.
        /// </summary>
        public AssetDbCombineSubClipsCmd()
            : base(typeof(IAssetDbCombineSubClipsCmd), "CombineSubClips")
        {
            // int.MaxValue marks that no first subclip index has been found yet, so any real index
            // compares lower.
            _firstSubClipIndex = int.MaxValue;
        }

        public override string Description
        {
            get
            {
                return "Combine subrecords referencing adjacent subclips";
            }
        }
        /// <summary>
        /// The name counts the selected records; with none selected it falls back to "Combine".
        /// </summary>
        public override string UniqueName
        {
            get
            {
                if (RecordIds.Count > 0)
                    return String.Format("Combine {0} scenes", RecordIds.Count);
                return "Combine";

            }
        }

        /// <summary>
        /// Index i is a position in clip-in order, mapped through the sort index to the native list
        /// position.
        /// </summary>
        private unsafe global::CSubClip* GetSubClipSorted(global::CPSubClipList* subClips,
                                               int i)
        {
            global::CSubClip* res = global::Module1.dxa(subClips, (uint)_subClipSortIndex.Values[i]);
            // Keeps this command reachable until the native call returns, since the sort index it
            // read from belongs to it.
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// The key of the sort index is the clip-in time, so the native list is not read here.
        /// </summary>
        private unsafe double GetSubClipSortedClipIn(global::CPSubClipList* subClips,
                                                     int i)
        {
            return _subClipSortIndex.Keys[i];
        }

        private int GetSubClipCount()
        {
            return _subClipSortIndex.Count;
        }

        private Guid _masterRecordGuid;
        /// <summary>
        /// Keys are clip-in times; two subclips with the same clip-in cannot both be held, as
        /// SortedList rejects duplicate keys.
        /// </summary>
        private SortedList<double, int> _subClipSortIndex;
        private int _firstSubClipIndex;
        private int _lastSubClipIndex;
        private DbSubRecord _firstRecordInRange;
        private Dictionary<int, uint> _orderedRecordIds;
        private List<MTime> _markIns;
    }
}
