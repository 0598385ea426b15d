/*
 * Clears the whole asset database through AssetDb.Purge. UndoCore returns true without restoring
 * anything, so an undo leaves the database cleared.
 */
using System;
using Braveren.AppFramework;


namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Command class for clearing the database.
    /// </summary>
    [Serializable]
    class AssetDbPurgeCmd : AssetDbBaseCmd, IAssetDbPurgeCmd
    {
        /// <summary>
        /// Constructs an AssetDbPurgeCmd.
        /// </summary>
        public AssetDbPurgeCmd()
            : base(typeof(IAssetDbPurgeCmd), "Purge")
        {
        }

        public override string Description
        {
            get
            {
                return "Clear database";
            }
        }
        public override string UniqueName
        {
            get
            {
                return "Clear database";
            }
        }

        /// <summary>
        /// Execute purge command
        /// </summary>
        public override void DoCore()
        {
            AssetDb.Purge();
            // Set once Purge returns, whatever it did; only an exception from Purge prevents it.
            Success = true;
        }

        public override bool UndoCore()
        {
            return true;
        }
    }
}
