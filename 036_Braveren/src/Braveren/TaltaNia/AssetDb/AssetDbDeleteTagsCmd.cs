/*
 * Deletes a list of tags from the asset database and restores them on undo. Before each delete,
 * DoCore queries the ids of the records carrying that tag and keeps one id list per tag, in the
 * order of Tags. UndoCore re-creates each tag and puts it back on those records. Tags must keep
 * the same contents and order between do and undo.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;


namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for deleting tags and for undoing and redoing the deletion.
    /// </summary>
    [Serializable]
    class AssetDbDeleteTagsCmd : AssetDbTagsBaseCmd, IAssetDbDeleteTagsCmd
    {
        /// <summary>
        /// Construct an AssetDbDeleteTagsCmd.
        /// </summary>
        public AssetDbDeleteTagsCmd()
            : base(typeof(IAssetDbDeleteTagsCmd), "DeleteTags")
        {
        }

        public override string Description
        {
            get
            {
                return "Delete tags from database";
            }
        }
        public override string UniqueName
        {
            get
            {
                return "Delete " + SystemTagUtil.TagListAsString(Tags);
            }
        }

        public override void DoCore()
        {
            _taggedRecords = new List<List<uint>>();

            bool bSuccess = true;
            foreach (string sTag in Tags)
			{
                if (string.IsNullOrEmpty(SysTagClassId))
                {
                    // The query runs before the delete, so the saved ids are the records tagged at
                    // that moment. The tag text goes through SystemTagUtil.EscapeXml before it is
                    // placed in the SELECT element.
                    _taggedRecords.Add(AssetDbQuery.Query(
                                        "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">"
                                            + SystemTagUtil.EscapeXml(sTag) + "</SELECT>"));

                    // A failed delete clears the result, but the remaining tags are still
                    // processed.
                    if (!AssetDb.DeleteTag(sTag))
                        bSuccess = false;
                }
                else
                {
                    // System tags are matched by the name that SystemTagUtil.WrapSystemTagName
                    // builds from the class id and the tag.
                    _taggedRecords.Add(AssetDbQuery.Query(
                                        "<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">"
                                            + SystemTagUtil.EscapeXml(SystemTagUtil.WrapSystemTagName(SysTagClassId, sTag)) + "</SELECT>"));

                    if (!AssetDb.DeleteSystemTag(SysTagClassId, sTag))
                        bSuccess = false;
                }
            }

            Success = bSuccess;
        }

        public override bool UndoCore()
		{
            bool bSuccess = true;
            bool systemTags = !String.IsNullOrEmpty(SysTagClassId);

            using (IEnumerator<List<uint>> taggedRecordsEnum = _taggedRecords.GetEnumerator())
            {
                foreach (string sTag in Tags)
                {
                    if (systemTags)
                    {
                        bSuccess = AssetDb.AddSystemTag(SysTagClassId, sTag);
                    }
                    else
                    {
                        bSuccess = AssetDb.AddTag(sTag);
                    }

                    // The enumerator advances once per tag, so saved list k pairs with Tags[k].
                    taggedRecordsEnum.MoveNext();
                    foreach (uint recordId in taggedRecordsEnum.Current)
                    {
                        IDbObject dbObject = AssetDbQuery.GetDbObject(recordId);
                        if (systemTags)
                            dbObject.Record.GetSystemTagList(SysTagClassId).Add(sTag);
                        else
                            dbObject.Record.TagList.Add(sTag);

                        // Once any record update fails, the result stays false.
                        bSuccess = AssetDb.UpdateRecord(dbObject.Record) ? bSuccess : false;
                    }
                }
            }

            return bSuccess;
        }

        private List<List<uint>> _taggedRecords;
    }
}
