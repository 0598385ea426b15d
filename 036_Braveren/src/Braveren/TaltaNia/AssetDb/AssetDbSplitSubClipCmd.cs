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
        /// Only a single DbSubRecord can be split.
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

        /// <summary>
        /// Write-only value that sets the time at which the sub clip is split.
        /// </summary>
        public virtual MTime SplitTime
        {
            set { _splitTime = value; }
        }

        public virtual DbSubRecord NewRecord
        {
            get { return _newSubRecord; }
        }
    }
}
