/*
 * Sets one comment on every record of the command and can undo it. DoCore keeps each record's
 * previous comment in _prevComments before overwriting it, and UndoCore walks that list in step
 * with Records to restore the old values. Both save each record with AssetDb.UpdateRecord and
 * return false if any save failed, after going through all records.
 */
using System;
using System.Collections.Generic;

namespace Braveren.ElrenoServices.AssetDb
{
    [Serializable]
    class AssetDbRecordSetCommentCmd : AssetDbRecordBaseCmd, IAssetDbRecordSetCommentCmd
    {
        #region Data members
        private string _comment;
        private List<string> _prevComments;
        #endregion
        #region Construction
        public AssetDbRecordSetCommentCmd()
            : base(typeof(IAssetDbRecordSetCommentCmd), "RecordSetComment")
        {
            _comment = null;
        }
        #endregion
        #region Public Members
        // Description
        public override string Description { get { return "Set comment of DB record"; } }

        // UniqueName
        public override string UniqueName
        {
            // The count comes from RecordIds, and the comment text is inserted as it is.
            get { return "Set comment " + _comment + " on " + RecordIds.Count + " items"; }
        }

        // Def
        public override void DoCore()
        {
            bool anyError = false;          
            // A new list on each Do, so the saved values always belong to the latest Do.
            _prevComments = new List<string>();

            foreach (DbRecord rec in Records)
            {
                _prevComments.Add(rec.Comment);
                rec.Comment = _comment;

                anyError |= !AssetDb.UpdateRecord(rec);              
            }

            Success = !anyError;
        }


        // UndoCore
        public override bool UndoCore()
        {
            bool anyError = false;
            // The enumerator moves one step per record, so record n gets the n-th saved comment;
            // this needs DoCore to have run over the same records in the same order.
            IEnumerator<string> e = _prevComments.GetEnumerator();

            foreach (DbRecord rec in Records)
            {
                e.MoveNext();
                rec.Comment = e.Current;

                anyError |= !AssetDb.UpdateRecord(rec);
            }


            return !anyError;
        }

        #endregion
        #region IAssetDbRecordSetCommentCmd Members

        /// <summary>
        /// This property can only be set. CanDo stays false until it is given a non-null value, and
        /// an empty string is accepted.
        /// </summary>
        public virtual string Comment
        {
            set
            {
                _comment = value;
            }
        }

        #endregion
        #region Private Members
        // CanDo
        public override bool CanDo()
        {
            return (base.CanDo() && (_comment != null));
        }

        #endregion
    }
}
