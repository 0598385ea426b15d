/*
 * Takes a list of tags off several records and puts them back on undo. For each record, DoCore
 * removes the first case-insensitive match of each tag from the plain or system tag list. It then
 * writes the record and remembers which indices into Tags were removed. UndoCore walks Records and
 * that list in step and appends those tags again. Records and Tags must yield the same items in
 * the same order at undo as at do.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for removing tags and for undoing and redoing the removal.
    /// </summary>
    [Serializable]
    class AssetDbRecordRemoveTagsCmd : AssetDbRecordTagBaseCmd, IAssetDbRecordRemoveTagsCmd
    {
        /// <summary>
        /// Construct an AssetDbRecordRemoveTagsCmd.
        /// </summary>
        public AssetDbRecordRemoveTagsCmd()
            : base(typeof(IAssetDbRecordRemoveTagsCmd), "RecordRemoveTags")
        {
        }

        public override string Description
        {
            get
            {
                return "Remove tags from DB record";
            }
        }
        public override string UniqueName
        {
            get
            {
                return "Remove " + SystemTagUtil.TagListAsString(Tags) + " from " + RecordIds.Count + " items";

            }
        }
        public override void DoCore()
        {
            _removedTags = new List<IList<int>>();

            bool bSuccess = true;

            using (IEnumerator<DbRecord> recordEnum = this.Records.GetEnumerator())
            {
                while (recordEnum.MoveNext())
                {
                    List<int> removedTags = new List<int>();

                    DbRecord record = recordEnum.Current;

                    for (int nTag = 0; nTag < Tags.Count; nTag++)
                    {
                        int nRemove = -1;

                        IList<string> tagList;
                        if (string.IsNullOrEmpty(SysTagClassId))
                        {
                            tagList = record.TagList;
                        }
                        else
                        {
                            tagList = record.GetSystemTagList(SysTagClassId);
                        }

                        int nPos = 0;
                        foreach (string sTag in tagList)
                        {
                            // Only the first match is removed, so a record holding both "Sea" and
                            // "sea" keeps one of them.
                            if (String.Compare(Tags[nTag], sTag, true) == 0)
                            {
                                nRemove = nPos;
                                break;
                            }
                            nPos++;
                        }

                        if (nRemove >= 0)
                        {
                            tagList.RemoveAt(nRemove);

                            // The index into Tags is stored, not the removed text or its position
                            // in the record.
                            removedTags.Add(nTag);
                        }
                    }

                    // One entry per record, empty when nothing matched, keeping the entries
                    // aligned with Records.
                    _removedTags.Add(removedTags);

                    bSuccess = this.AssetDb.UpdateRecord(record) ? bSuccess : false;
                }
            }

            Success = bSuccess;
        }

        public override bool UndoCore()
		{
            bool bSuccess = true;

            using (IEnumerator<IList<int>> removedTags = this._removedTags.GetEnumerator())
            using (IEnumerator<DbRecord> records = this.Records.GetEnumerator())
            {
                while (records.MoveNext())
                {
                    removedTags.MoveNext();

                    foreach (int tagPos in removedTags.Current)
                    {
                        string sTag = base.Tags[tagPos];

                        IList<string> tagList;
                        if (string.IsNullOrEmpty(SysTagClassId))
                        {
                            tagList = records.Current.TagList;
                        }
                        else
                        {
                            tagList = records.Current.GetSystemTagList(SysTagClassId);
                        }

                        // The tag goes back at the end of the list with the spelling from Tags. A
                        // record holding ["SEA", "Sky"] that loses "sea" becomes ["Sky"], and
                        // after undo ["Sky", "sea"].
                        tagList.Add(sTag);
                    }

                    // Written even when nothing was restored; any failed update makes the result
                    // false.
                    bSuccess = AssetDb.UpdateRecord(records.Current) ? bSuccess : false;
                }
            }

            return bSuccess;
		}
        public override bool CanDo()
        {
            // Requires at least one tag.
            return (base.CanDo() && Tags != null && Tags.Count > 0);
        }


        private IList<IList<int>> _removedTags;
    }
}
