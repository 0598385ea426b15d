/*
 * Sets one rating on several records and, on undo, restores each record's own earlier rating.
 * DoCore saves the old ratings in the order Records yields them before overwriting. UndoCore walks
 * Records and the saved list in step, so both must keep that order.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for rating a record.
    /// </summary>
    [Serializable]
    class AssetDbRecordSetRatingCmd : AssetDbRecordBaseCmd, IAssetDbRecordSetRatingCmd
    {
        /// <summary>
        /// Construct an AssetDbRecordSetRatingCmd.
        /// </summary>
        public AssetDbRecordSetRatingCmd()
            : base(typeof(IAssetDbRecordSetRatingCmd), "RecordSetRating")
        {
            // -1 marks the rating as not set, so CanDo stays false until Rating is given a value.
            _rating = -1;
        }

        public override string Description
        {
            get
            {
                return "Set rating of DB record";
            }
        }
        public override string UniqueName
        {
            get
            {
                return "Set rating " + _rating + " on " + RecordIds.Count + " items";
            }
        }

        public override void DoCore()
        {
            bool bSuccess = true;
            _prevRatings = new List<int>();

            using (IEnumerator<DbRecord> records = this.Records.GetEnumerator())
            {
                while (records.MoveNext())
                {
                    DbRecord record = records.Current;
                    _prevRatings.Add(record.Rating);
                    record.Rating = _rating;
                    // Every record is processed even after a failed update; the result is false if
                    // any update failed.
                    bSuccess = AssetDb.UpdateRecord(record) ? bSuccess : false;
                }
            }

            Success = bSuccess;
        }

        public override bool UndoCore()
        {
            bool bSuccess = true;
            IEnumerator<int> prevRatings = this._prevRatings.GetEnumerator();

            using (IEnumerator<DbRecord> records = this.Records.GetEnumerator())
            {
                while (records.MoveNext())
                {
                    prevRatings.MoveNext();
                    records.Current.Rating = prevRatings.Current;
                    bSuccess = AssetDb.UpdateRecord(records.Current) ? bSuccess : false;
                }
            }

            return bSuccess;
        }

        /// <summary>
        /// Write-only; only CanDo checks the value.
        /// </summary>
        public virtual int Rating
        {
            set
            {
                _rating = value;
            }
        }

        public override bool CanDo()
        {
            // Accepts 0 to 5 inclusive: 3 passes, while 6 or the initial -1 does not.
            return (base.CanDo() && (_rating >= 0 && _rating <= 5)); 
        }

        private int _rating;
        private List<int> _prevRatings;
    }
}
