/*
 * Sets one display name on every record of the command and can undo it. DoCore stores each
 * record's old DisplayName in _prevTitles before overwriting it, and UndoCore restores them in the
 * same record order. Every record is saved with AssetDb.UpdateRecord, and any failed save makes
 * the result false without stopping the loop.
 */
using System;
using System.Collections.Generic;


namespace Braveren.ElrenoServices.AssetDb
{
    [Serializable]
    class AssetDbRecordSetTitleCmd : AssetDbRecordBaseCmd, IAssetDbRecordSetTitleCmd
    {
        #region Data members
        private string _title;
        private List<string> _prevTitles;
        #endregion
        #region Construction
        public AssetDbRecordSetTitleCmd() : base(typeof(IAssetDbRecordSetTitleCmd),"RecordSetTitle") 
        {
           _title = null; 
        }
        #endregion
        #region Public Members
        // Description
        public override string Description { get {return "Set title of DB record"; } }

        // UniqueName
        public override string UniqueName {
            // The number is taken from RecordIds, not from the records that were actually updated.
            get { return "Set title " + _title + " on " + RecordIds.Count + " items"; } 
        }

        // Def
        public override void DoCore()
        {
            bool anyError = false;
            // A new list on each Do, so Undo restores the names from just before the latest Do.
            _prevTitles = new List<string>();

            foreach (DbRecord rec in Records)
            {
                _prevTitles.Add(rec.DisplayName);
                rec.DisplayName = _title;

                anyError |= !AssetDb.UpdateRecord(rec);
            }

            Success = !anyError;
        }


        // UndoCore
        public override bool UndoCore()
        {
            bool anyError = false;
            // The enumerator moves once per record, so the n-th record gets the n-th saved title;
            // Records must yield the same records in the same order as during DoCore.
            IEnumerator<string> e = _prevTitles.GetEnumerator();
            
            foreach (DbRecord rec in Records)
            {
                e.MoveNext();
                rec.DisplayName = e.Current ;

                anyError |= !AssetDb.UpdateRecord(rec);
            }


            return !anyError;
        }

        #endregion
        #region IAssetDbRecordSetTitleCmd Members

        /// <summary>
        /// This property can only be set. CanDo rejects only null, so an empty title is applied.
        /// </summary>
        public virtual string Title
        {
            set
            {
                _title = value;
            }
        }

        #endregion
        #region Private Methods
        // CanDo
        public override bool CanDo()
        {
            return (base.CanDo() && (_title != null));
        }
        #endregion
    }
}
