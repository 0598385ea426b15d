/*
 * Writes the current contents of one record to the asset database. Record must be set before the
 * command runs, because DoCore and UniqueName both read it. Undo reports success without changing
 * the database, so the committed contents stay.
 */
using System;


namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for committing a record.
    /// </summary>
    [Serializable]
    class AssetDbCommitRecordCmd : AssetDbBaseCmd, IAssetDbCommitRecordCmd
    {
        /// <summary>
        /// Construct an AssetDbCommitRecordCmd.
        /// </summary>
        public AssetDbCommitRecordCmd()
            : base(typeof(IAssetDbCommitRecordCmd), "CommitRecord")
        {
        }

        public override string Description
        {
            get
            {
                return "Commit updated record contents to database";
            }
        }
        public override string UniqueName
        {
            get
            {
                // Reads Record.Id, so a null Record throws here.
                return "Commit record " + Record.Id;
            }
        }

        public override void DoCore()
        {
            Success = AssetDb.UpdateRecord(Record);
        }

        public override bool UndoCore()
        {
            return true;
        }

        public virtual DbRecord Record
        {
            get
            {
                return _record;
            }
            set
            {
                _record = value;
            }
        }

        private DbRecord _record;
    }
}
