/*
 * Adds one tag to the asset database and deletes it again on undo. Both directions branch on
 * SysTagClassId. When it is null or empty the plain tag calls are used; otherwise the system-tag
 * calls with that class id are used. The id must therefore not change between do and undo.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for adding, undoing and redoing tag to/from the database.
    /// </summary>
    [Serializable]
    class AssetDbAddTagCmd : AssetDbTagBaseCmd, IAssetDbAddTagCmd
    {
        /// <summary>
        /// Construct an AssetDbAddTagCmd.
        /// </summary>
        public AssetDbAddTagCmd()
            : base(typeof(IAssetDbAddTagCmd), "AddTag")
        {
        }

        public override string Description
        {
            get
            {
                return "Add tag to database";
            }
        }

        public override string UniqueName
        {
            get
            {
                // Built from the current Tag, so Tag "Beach" gives "Add Beach to database".
                return "Add " + Tag + " to database";
            }
        }

        public override void DoCore()
        {
            if (string.IsNullOrEmpty(SysTagClassId))
            {
                Success = AssetDb.AddTag(Tag);
            }
            else
            {
                Success = AssetDb.AddSystemTag(SysTagClassId, Tag);                
            }
        }
        /// <summary>
        /// The delete result is stored in Success as well as returned, so after an undo Success
        /// describes the deletion rather than the addition.
        /// </summary>
        public override bool UndoCore()
        {
            if (string.IsNullOrEmpty(SysTagClassId))
            {
                Success = AssetDb.DeleteTag(Tag);
            }
            else
            {
                Success = AssetDb.DeleteSystemTag(SysTagClassId, Tag);
            }
            return Success;
        }
    }
}
