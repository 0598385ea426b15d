/*
 * Renames a regular tag, or a system tag when SysTagClassId is set, through AssetDb as an undoable
 * command. If a tag with the new name already exists, DoCore first queries the ids of records
 * carrying the old tag and of records carrying both tags. UndoCore can then restore each record
 * individually: it adds the old tag back and removes the new one only where it was not there
 * before. Otherwise UndoCore just renames the tag back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    [Serializable]
    internal class AssetDbRenameTagCmd : AssetDbTagBaseCmd, IAssetDbRenameTagCmd
    {
        private string _newTag;
        /// <summary>
        /// Null unless NewTag already existed at DoCore; UndoCore takes null as the cue to do a
        /// plain rename back.
        /// </summary>
        private List<uint> _tagRecords;
        /// <summary>
        /// Ids of records that held both tags before the rename; these keep NewTag on undo.
        /// </summary>
        private List<uint> _newTagRecords;

        public AssetDbRenameTagCmd() : base(typeof(Braveren.TaltaNia.AssetDb.IAssetDbRenameTagCmd), "RenameTag") { }

        public override string Description
        {
            get
            {
                return "Rename tag in database";
            }
        }

        public override string UniqueName
        {
            get
            {
                return "Rename " + Tag + " to " + NewTag;
            }
        }

        /// <summary>
        /// Both names must be non-empty, so UniqueName reads like "Rename a to b".
        /// </summary>
        public override bool CanDo()
        {
            return base.CanDo() && !string.IsNullOrEmpty(Tag) && !string.IsNullOrEmpty(NewTag);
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

        public override void DoCore()
        {
            bool isSysTag = !string.IsNullOrEmpty(SysTagClassId);
            bool tagExists;

            // check if a system tag already exists with the given name
            if (isSysTag)
            {
                tagExists = AssetDbQuery.QuerySystemTag(SysTagClassId, NewTag);
            }
            else //or a regular tag exists with the given name
            {
                tagExists = AssetDbQuery.QueryTag(NewTag);
            }
           
            if (tagExists == true)
            {
                string fullOldTag;
                if (isSysTag)
                {
                    // System tags are matched in the form wrapped with the class id, and both
                    // queries are built from that form.
                    fullOldTag = SystemTagUtil.WrapSystemTagName(SysTagClassId, Tag);
                }
                else
                {
                    fullOldTag = Tag;
                }

                // The tag text is XML-escaped before it is embedded in the query string.
                _tagRecords = AssetDbQuery.Query("<SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + SystemTagUtil.EscapeXml(fullOldTag) + "</SELECT>");

                string fullNewTag;
                if (isSysTag)
                {
                    fullNewTag = SystemTagUtil.WrapSystemTagName(SysTagClassId, NewTag);
                }
                else
                {
                    fullNewTag = NewTag;
                }

                // An AND of both conditions matches records carrying the old and the new tag at
                // once.
                _newTagRecords = AssetDbQuery.Query("<AND><SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + SystemTagUtil.EscapeXml(fullOldTag) + "</SELECT><SELECT FIELD=\"Tag\" CONDITION=\"EQU\">" + SystemTagUtil.EscapeXml(fullNewTag) + "</SELECT></AND>");
            }

            // The rename runs whether or not NewTag already existed, and Success comes only from
            // it.
            if (isSysTag)
            {
                Success = AssetDb.RenameSystemTag(SysTagClassId, Tag, NewTag);
            }
            else
            {
                Success = AssetDb.RenameTag(Tag, NewTag);
            }
        }
        public override bool UndoCore()
        {
            bool isSysTag = !string.IsNullOrEmpty(SysTagClassId);

            bool success = false;
            if (_tagRecords == null)
            {
                if (isSysTag)
                {
                    success = AssetDb.RenameSystemTag(SysTagClassId, NewTag, Tag);
                }
                else
                {
                    success = AssetDb.RenameTag(NewTag, Tag);
                }
            }
            else
            {
                success = true;
                foreach (uint objId in _tagRecords)
                {
                    IDbObject dbObj = AssetDbQuery.GetDbObject(objId);

                    if (isSysTag)
                    {
                        // add to tag list
                        dbObj.Record.GetSystemTagList(SysTagClassId).Add(Tag);

                        // Example, renaming "a" to "b": a record that had both tags keeps "b" on
                        // undo, while a record that had only "a" gets "a" back and loses "b".
                        if (!_newTagRecords.Contains(objId))
                        {
                            dbObj.Record.GetSystemTagList(SysTagClassId).Remove(NewTag);
                        }
                    }
                    else
                    {
                        // add to tag list
                        dbObj.Record.TagList.Add(Tag);

                        if (!_newTagRecords.Contains(objId))
                        {
                            dbObj.Record.TagList.Remove(NewTag);
                        }
                    }

                    // Each record is written back even after an earlier failure; any failed update
                    // makes the result false.
                    success &= AssetDb.UpdateRecord(dbObj.Record);
                }
            }
            // The per-object branch reports success once every record has been updated.
            return success;
        }
    }
}
