/*
 * Applies a list of tags to several records and, on undo, takes off only the ones it added. DoCore
 * walks Records and appends each tag a record lacks to its plain or system tag list. It then
 * writes the record and remembers, per record, the indices into Tags that were added. UndoCore
 * walks Records and that list in step. Records and Tags must yield the same items in the same
 * order at undo as at do.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for adding tags and for undoing and redoing the addition.
    /// </summary>
    [Serializable]
    class AssetDbRecordAddTagsCmd : AssetDbRecordTagBaseCmd, IAssetDbRecordAddTagsCmd
    {
        /// <summary>
        /// Construct an AssetDbRecordAddTagsCmd.
        /// </summary>
        public AssetDbRecordAddTagsCmd()
            : base(typeof(IAssetDbRecordAddTagsCmd), "RecordAddTags")
        {
        }

        public override string Description
        {
            get
            {
                return "Apply tags to DB record";
            }
        }
        public override string UniqueName
        {
            get
            {
                return "Add " + SystemTagUtil.TagListAsString(Tags) + " to " + RecordIds.Count + " items";

            }
        }

        public override void DoCore()
        {
            bool bSuccess = true;
            _appliedTags = new List<IList<int>>();

            using (IEnumerator<DbRecord> recordEnum = this.Records.GetEnumerator())
            {
                while (recordEnum.MoveNext())
                {
                    List<int> addedTags = new List<int>();

                    DbRecord record = recordEnum.Current;

                    // Skip tags that are on the record already.
                    for (int nTag = 0; nTag < Tags.Count; nTag++)
                    {
                        bool bAlreadyOnAsset = false;

                        IList<string> tagList;
                        if (string.IsNullOrEmpty(SysTagClassId))
                        {
                            tagList = record.TagList;
                        }
                        else
                        {
                            tagList = record.GetSystemTagList(SysTagClassId);
                        }

                        foreach (string sTag in tagList)
                        {
                            // The comparison ignores case, so "sky" counts as already present when
                            // the record has "Sky".
                            if (String.Compare(Tags[nTag], sTag, true) == 0)
                            {
                                bAlreadyOnAsset = true;
                                break;
                            }
                        }

                        if (!bAlreadyOnAsset)
                        {
                            // The index into Tags is kept, not the text. The tag is appended
                            // before the next index is checked, so a repeat within Tags such as
                            // "Sky" and "sky" is added once. Example: Tags ["Sky", "sea"] on a
                            // record holding ["SEA"] adds only index 0, giving ["SEA", "Sky"] and
                            // a saved entry [0].
                            addedTags.Add(nTag);

                            tagList.Add(Tags[nTag]);
                        }
                    }
                    // One entry per record, empty when nothing was added, so undo can pair entries
                    // with records by position.
                    _appliedTags.Add(addedTags);

                    // The record is written even when no tag was added; any failed update makes
                    // the whole result false.
                    bSuccess = AssetDb.UpdateRecord(record) ? bSuccess : false;
                }
            }

            Success = bSuccess;
        }

        public override bool UndoCore()
        {
            bool bSuccess = true;

            using (IEnumerator<IList<int>> appliedTags = this._appliedTags.GetEnumerator())
            using (IEnumerator<DbRecord> records = this.Records.GetEnumerator())
            {
                while (records.MoveNext())
                {
                    // Advanced once per record to stay aligned with Records.
                    appliedTags.MoveNext();

                    foreach (int tagPos in appliedTags.Current)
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

                        // Removes only the first case-insensitive match. In the example above,
                        // undo removes "Sky" and leaves "SEA".
                        int removePos = 0;
                        foreach (string sUnDoTag in tagList)
                        {
                            if (String.Compare(sTag, sUnDoTag, true) == 0)
                            {
                                tagList.RemoveAt(removePos);
                                // The break ends the enumeration right after RemoveAt, so the
                                // changed list is not enumerated further.
                                break;
                            }
                            removePos++;
                        }
                    }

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

        private IList<IList<int>> _appliedTags;
    }
}
