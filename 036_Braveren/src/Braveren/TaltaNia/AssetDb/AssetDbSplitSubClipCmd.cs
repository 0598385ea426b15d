/*
 * Splits one sub-record at a given time through a native interop call that returns the new
 * sub-record's id, as an undoable command. DoCore keeps the master record guid and the original
 * sub-id path for UndoCore. It also marks the master as having scenes and remembers whether the
 * master already did. UndoCore combines the two sub-clips again and clears that flag only if
 * DoCore set it.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    [Serializable]
    internal class AssetDbSplitSubClipCmd : AssetDbRecordBaseCmd, IAssetDbSplitSubClipCmd
    {
        private DbSubRecord _newSubRecord;
        private MTime _splitTime;

        private int[] _origSubClipPath;
        private Guid _masterRecordGuid;

        private bool _origSceneFlag;

        public AssetDbSplitSubClipCmd() : base(typeof(Braveren.TaltaNia.AssetDb.IAssetDbSplitSubClipCmd), "SplitSubClip") { }

        public override string Description
        {
            get
            {
                return "Split a subrecord referencing a clip at a specified time";
            }
        }

        public override string UniqueName
        {
            get
            {
                return "Split";
            }
        }

        /// <summary>
        /// Requires exactly one record, and it must be a DbSubRecord, because DoCore casts
        /// Records[0] to that type.
        /// </summary>
        public override bool CanDo()
        {
            if (!base.CanDo())
                return false;

            if (Records.Count != 1)
                return false;

            if (Records[0] is DbSubRecord)
                return true;
            return false;
        }

        public virtual MTime SplitTime
        {
            // Write-only; DoCore converts the time to seconds for the split call.
            set { _splitTime = value; }
        }

        public virtual DbSubRecord NewRecord
        {
            get { return _newSubRecord; }
        }

        /// <summary>
        /// The media database cuts the sub-clip at SplitTime and makes the part after it a new
        /// sub-record; the master record is marked as having scenes.
        /// </summary>
        public override void DoCore()
        {
            DbSubRecord record = (DbSubRecord)Records[0];
            _masterRecordGuid = record.SuperRecordId;
            _origSubClipPath = record.SubIdPath;

            uint newRecordId = MayaFileCenterInterop.fc_api_split_subclip(_masterRecordGuid, _origSubClipPath, RecordConverter.ToSeconds(_splitTime));
            // On InvalidId, _newSubRecord keeps its previous value (null before any split) and the
            // master is left unchanged.
            Success = newRecordId != DbRecord.InvalidId;
            if (!Success)
            {
                return;
            }
            _newSubRecord = (DbSubRecord)AssetDbQuery.GetDbObject(newRecordId).Record;

            IDbObject master = AssetDbQuery.GetDbObject(_masterRecordGuid);
            if (master != null)
            {
                _origSceneFlag = (master.Record.StatusFlags & DbRecordStatusFlags.HasScenes) != 0;
                // The flag is set and saved only when it was clear, so undo knows whether to clear
                // it.
                if (!_origSceneFlag)
                {
                    master.Record.StatusFlags |= DbRecordStatusFlags.HasScenes;
                    AssetDb.UpdateRecord(master.Record);
                }
            }
        }

        public override bool UndoCore()
        {
            if (_newSubRecord == null)
            {
                // Undo without a successful split reports failure.
                return false;
            }
            bool success = MayaFileCenterInterop.fc_api_combine_subclips(_masterRecordGuid, _origSubClipPath, _newSubRecord.SubIdPath);
            IDbObject master = AssetDbQuery.GetDbObject(_masterRecordGuid);
            // The flag is cleared only if combining succeeded and the flag was clear before the
            // split.
            if (success && master != null && !_origSceneFlag)
            {
                master.Record.StatusFlags &= ~DbRecordStatusFlags.HasScenes;
                AssetDb.UpdateRecord(master.Record);
            }
            // Cleared so that a second undo returns false.
            _newSubRecord = null;
            return success;
        }
    }
}
