/*
 * Replaces one tag with another on every record of the command, working on the record's plain tag
 * list or, when SysTagClassId is set, on that class's system tag list. DoCore first copies each
 * record's tag list into _savedTags and then calls ReplaceTag. UndoCore writes those copies back
 * in the same record order, and falls back to swapping the two tags when no copies exist. Every
 * record is saved through AssetDb.UpdateRecord, and one failed save makes the result false while
 * the other records are still processed.
 */
using System;
using System.Collections.Generic;
using Braveren.ElrenoServices.AssetDb;

namespace Braveren.ElrenoServices.AssetDb
{
    [Serializable]
    class AssetDbRecordReplaceTagCmd : AssetDbRecordBaseCmd, IAssetDbRecordReplaceTagCmd
    {
        #region Data members
        private string _tag;
        private string _newTag;

        private string _tagClass;

        /// <summary>
        /// One copy per record, in the order Records yields them; UndoCore pairs them by position,
        /// so the record order must be the same in both calls.
        /// </summary>
        private List<List<string>> _savedTags;
        #endregion
        #region Construction
        public AssetDbRecordReplaceTagCmd() : base(typeof(IAssetDbRecordReplaceTagCmd),"RecordReplaceTag") { }
        #endregion
        #region Public Members
        // Description
        public override string Description { get {return "Replace tag on DB record"; } }

        // UniqueName
        public override string UniqueName { get { return "Replace " + Tag + " by " + NewTag; } }

        // Def
        public override void DoCore()
        {
            // A new list on each Do keeps a repeated Do from appending to older copies, and new
            // List<string>(...) keeps later edits to the live list out of the copy.
            _savedTags = new List<List<string>>();
            foreach (DbRecord rec in Records)
                _savedTags.Add(new List<string>(GetTagList(rec)));
            Success = ReplaceTag(Tag, NewTag);
        }

        // CanDo
        public override bool CanDo()
        {
            // Only null is rejected; an empty tag or new tag still passes.
            return (base.CanDo() && (Tag != null) && (NewTag != null));
        }
        #endregion
        #region IAssetDbRecordReplaceTagCmd Members

        public virtual string Tag
        {
            get 
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }
        public virtual string NewTag
        {
            get 
            {
                return _newTag;
            }
            set
            {
                _newTag = value;
            }
        }

        public virtual string SysTagClassId
        {
            get
            {
                return _tagClass;
            }
            set
            {
                _tagClass = value;
            }
        }


        #endregion

        #region Public Members
        // UndoCore
        public override bool UndoCore()
        {
            // Undo restores each record's tag list as it was before Do.
            if (_savedTags == null)
                return ReplaceTag(NewTag , Tag);

            bool anyError = false;
            int index = 0;
            foreach (DbRecord rec in Records)
            {
                // The live list is cleared and refilled in place, and index++ pairs the n-th
                // record with the n-th saved copy.
                IList<string> tagList = GetTagList(rec);
                tagList.Clear();
                foreach (string t in _savedTags[index++])
                    tagList.Add(t);
                anyError |= !AssetDb.UpdateRecord(rec);
            }
            return !anyError;
        }
        #endregion
        #region Private Members
        private IList<string> GetTagList(DbRecord rec)
        {
            // Null or empty selects the plain TagList; any other value selects that system tag
            // class.
            if (String.IsNullOrEmpty(SysTagClassId))
                return rec.TagList;
            return rec.GetSystemTagList(SysTagClassId);
        }

        private bool ReplaceTag(string oldTag, string newTag)
        {
            bool anyError = false;

            foreach (DbRecord rec in Records)
            {
                IList<string> tagList;
                if (String.IsNullOrEmpty(SysTagClassId))
                    tagList = rec.TagList;
                else
                    tagList = rec.GetSystemTagList(SysTagClassId);

                // remove old tag (if it is there)
                for (int i=0; i<tagList.Count; i++)
                {
                    // The match ignores case and only the first one is removed, so replacing "a"
                    // in ["a","A"] removes index 0 and leaves "A".
                    if (String.Compare(oldTag, tagList[i], true ) == 0)
                    {
                        tagList.RemoveAt(i);
                        break;
                    }
                }

                bool tagAlreadyThere = false;

                // add new tag (if it isn't there)
                foreach (string re in tagList)
                {
                    // The new tag is appended only if no entry equal to it ignoring case is left;
                    // replacing "a" by "b" in ["a","b"] gives ["b"].
                    if (String.Compare(newTag, re, true) == 0)
                    {
                        tagAlreadyThere = true;
                        break;
                    }
                }
                if (!tagAlreadyThere)
                    tagList.Add(newTag);


                // Each record is saved even when its list did not change.
                anyError |= !AssetDb.UpdateRecord(rec);
            }

            return !anyError;
        }
        #endregion
    }
}
