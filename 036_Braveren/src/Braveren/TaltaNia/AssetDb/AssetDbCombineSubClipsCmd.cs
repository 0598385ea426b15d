/*
 * Joins sub-records of one master clip whose sub-clips follow each other, and splits them again on
 * undo. DoCore builds an index from start time in seconds to position in Records. It then walks
 * that index in time order, asking the native file-center API to join each neighbour onto the
 * first record of the current run, and keeps the start time of every record that got joined.
 * UndoCore replays those start times backwards, finding the sub-record that now spans each time
 * and splitting it there. _markIns is the only state undo reads, so it must survive between the
 * two calls.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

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
            _firstSubClipIndex = int.MaxValue;
        }

        public override string Description
        {
            get
            {
                return "Combine subrecords referencing adjacent subclips";
            }
        }
        public override string UniqueName
        {
            get
            {
                // With three ids this gives "Combine 3 scenes".
                if (RecordIds.Count > 0)
                    return String.Format("Combine {0} scenes", RecordIds.Count);
                return "Combine";

            }
        }

        /// <summary>
        /// Takes the position in Records of the i-th record in start-time order and passes it, with
        /// the native list, to Module1.dxa. GC.KeepAlive keeps this object reachable until that
        /// native call has returned.
        /// </summary>
        private unsafe global::CSubClip* GetSubClipSorted(global::CPSubClipList* subClips,
                                               int i)
        {
            global::CSubClip* res = global::Module1.dxa(subClips, (uint)_subClipSortIndex.Values[i]);
            GC.KeepAlive(this);
            return res;
        }

        /// <summary>
        /// Reads the i-th smallest start time, in seconds, from the sorted index.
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

        public override bool CanDo()
        {
            // Joining needs at least two records.
            return base.CanDo() && Records.Count > 1;
        }

        /// <summary>
        /// Sorts the sub-records by their start in the master clip and joins each one that starts
        /// where the one before ends onto that one; the start times are kept for undo.
        /// </summary>
        public override void DoCore()
        {
            _subClipSortIndex = new SortedList<double, int>();
            _orderedRecordIds = new Dictionary<int, uint>();
            _markIns = new List<MTime>();
            for (int i = 0; i < Records.Count; i++)
            {
                DbSubRecord record = Records[i] as DbSubRecord;
                MTime clipIn;
                MTime clipOut;
                // Entries that are not sub-records are skipped. Only indices of DbSubRecord
                // entries reach the index, so the casts in the joining loop hold.
                if (record == null)
                {
                    continue;
                }
                // Overwritten for each sub-record, so every native call below uses the master of
                // the last sub-record in Records.
                _masterRecordGuid = record.SuperRecordId;
                if (AssetDbQuery.GetSubRecordClipInOut(_masterRecordGuid, record.SubIdPath, out clipIn, out clipOut))
                {
                    // Keyed by start time in seconds, so the index lists positions in time order.
                    // Two sub-records with the same start share one key, and the later one in
                    // Records replaces the earlier.
                    _subClipSortIndex[RecordConverter.ToSeconds(clipIn)] = i;
                }
            }

            // With fewer than two indexed sub-clips nothing can be joined, and the loop below does
            // not run.
            bool success = GetSubClipCount() > 1;
            for (int i = 1; i < GetSubClipCount(); i++)
            {
                // While a run is open, each new neighbour is joined onto the run's first record,
                // not onto the record just before it. Example: starts at 0 s, 10 s and 20 s, with
                // both joins succeeding. At i = 1, 10 s is joined onto 0 s and the run opens; at i
                // = 2, 20 s is also joined onto 0 s. _markIns then holds 10 s and 20 s.
                DbSubRecord previous = _firstRecordInRange ?? (DbSubRecord)Records[_subClipSortIndex.Values[i - 1]];
                DbSubRecord current = (DbSubRecord)Records[_subClipSortIndex.Values[i]];
                if (MayaFileCenterInterop.fc_api_combine_subclips(_masterRecordGuid, previous.SubIdPath, current.SubIdPath))
                {
                    if (_firstRecordInRange == null)
                    {
                        _firstSubClipIndex = i - 1;
                        _firstRecordInRange = previous;
                    }
                    _lastSubClipIndex = i;
                    _orderedRecordIds[i] = current.Id;
                    _markIns.Add(RecordConverter.ToMTime(_subClipSortIndex.Keys[i]));
                }
                else
                {
                    // A failed join closes the run, so the next pair starts from the record just
                    // before it. If 0 s and 10 s cannot be joined, i = 2 tries 10 s with 20 s.
                    _firstRecordInRange = null;
                }
            }
            // Counts as done only if at least one join succeeded.
            Success = success && _markIns.Count > 0;
        }

        /// <summary>
        /// Cuts the joined sub-clips again at the kept start times, last first.
        /// </summary>
        public override bool UndoCore()
        {
            bool success = _markIns != null && _markIns.Count > 0;
            // Goes from the latest start time back to the earliest. It stops at the first time for
            // which no spanning sub-record is found or the split returns DbRecord.InvalidId.
            for (int i = _markIns.Count - 1; success && i >= 0; i--)
            {
                success = FindContainingSubClip(_markIns[i]) != DbRecord.InvalidId;
            }
            return success;
        }

        /// <summary>
        /// Scans the sub-records of the master found through fc_api_find_guid for one whose clip
        /// strictly contains the time. It passes that sub-record and the time in seconds to
        /// fc_api_split_subclip and returns what that call returns. A time equal to a clip's in or
        /// out point does not match, and with no match DbRecord.InvalidId comes back.
        /// </summary>
        private uint FindContainingSubClip(MTime markIn)
        {
            double time = RecordConverter.ToSeconds(markIn);
            foreach (uint subRecordId in AssetDbQuery.FindSubRecords(MayaFileCenterInterop.fc_api_find_guid(_masterRecordGuid)))
            {
                DbSubRecord sub = AssetDbQuery.GetDbObject(subRecordId).Record as DbSubRecord;
                MTime clipIn;
                MTime clipOut;
                if (sub != null && AssetDbQuery.GetSubRecordClipInOut(_masterRecordGuid, sub.SubIdPath, out clipIn, out clipOut)
                    && RecordConverter.ToSeconds(clipIn) < time && time < RecordConverter.ToSeconds(clipOut))
                {
                    return MayaFileCenterInterop.fc_api_split_subclip(_masterRecordGuid, sub.SubIdPath, time);
                }
            }
            return DbRecord.InvalidId;
        }

        private Guid _masterRecordGuid;
        /// <summary>
        /// Maps start time in seconds to the record's position in Records; rebuilt on every DoCore.
        /// </summary>
        private SortedList<double, int> _subClipSortIndex;
        private int _firstSubClipIndex;
        private int _lastSubClipIndex;
        /// <summary>
        /// First record of the current run of successful joins; null when no run is open.
        /// </summary>
        private DbSubRecord _firstRecordInRange;
        private Dictionary<int, uint> _orderedRecordIds;
        /// <summary>
        /// Start times of the records that were joined, in time order; the only data UndoCore uses.
        /// </summary>
        private List<MTime> _markIns;
    }
}
