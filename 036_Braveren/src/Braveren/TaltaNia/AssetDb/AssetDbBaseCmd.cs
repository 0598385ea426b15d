/*
 * Base for asset database commands. Subclasses implement DoCore and UndoCore, and the sealed Do
 * and Undo bracket them between EnterCommandTransaction and LeaveCommandTransaction on the
 * database. That database must be a FileCenterAssetDb or the cast throws. Redo simply reruns Do.
 * The database and query services are fetched lazily from PublicInterface and cached in static
 * fields shared by every command, and Success, set by the subclass work, is what QuerySuccess and
 * Redo report.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Base class of the asset database commands. The command work is run inside a command transaction
    /// of the asset database.
    /// </summary>
    [Serializable]
    internal abstract class AssetDbBaseCmd : CCommand
    {
        /// <summary>
        /// Static, so one cached reference serves all command instances and is not part of any
        /// serialized command state.
        /// </summary>
        private static IAssetDb _assetDb;
        private static IAssetDbQuery _assetDbQuery;
        private Type _interfaceType;
        private string _name;
        private bool _success;
        private bool _subCommand;
        private bool _protectDocumentVesion;

        /// <summary>
        /// Performs the actual work of the command.
        /// </summary>
        public abstract void DoCore();

        /// <summary>
        /// Reverts the actual work of the command.
        /// </summary>
        /// <returns>true if succesful</returns>
        public abstract bool UndoCore();

        public AssetDbBaseCmd(Type interfaceType, string name)
        {
            _interfaceType = interfaceType;
            _name = name;
        }

        public override CommandContext TargetContext
        {
            get { return null; }
        }

        public override CommandContext OperationContext
        {
            get { return null; }
        }

        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            get { return _subCommand; }
            set { _subCommand = value; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return _protectDocumentVesion; }
            set { _protectDocumentVesion = value; }
        }

        public override object UserData
        {
            get { return null; }
        }

        public override ICommand CancelSimulationCommand
        {
            get { return null; }
        }

        public override bool IsInitialized
        {
            // A command counts as initialized exactly when it could run now.
            get { return CanDo(); }
        }

        public override string Name
        {
            get { return _name; }
        }

        public override Type GetPublicType()
        {
            return _interfaceType;
        }

        public override bool QuerySuccess()
        {
            return _success;
        }

        public override bool CanDo()
        {
            // Refuses while the query service is missing or reports IsRunning.
            return AssetDbQuery != null && !AssetDbQuery.IsRunning;
        }

        public sealed override void Do()
        {
            // The cast throws InvalidCastException if the registered IAssetDb is a different
            // implementation.
            FileCenterAssetDb assetDb = (FileCenterAssetDb)AssetDb;
            assetDb.EnterCommandTransaction();
            DoCore();
            assetDb.LeaveCommandTransaction();
        }

        public sealed override bool Undo()
        {
            FileCenterAssetDb assetDb = (FileCenterAssetDb)AssetDb;
            assetDb.EnterCommandTransaction();
            bool result = UndoCore();
            assetDb.LeaveCommandTransaction();
            return result;
        }

        public override bool Redo()
        {
            // Repeats the full Do, transaction included, and returns the Success it left behind.
            Do();
            return Success;
        }

        protected IAssetDb AssetDb
        {
            get
            {
                // Resolved once on first use; a null result is looked up again on the next access.
                if (_assetDb == null)
                {
                    _assetDb = PublicInterface.Get<IAssetDb>();
                }
                return _assetDb;
            }
        }

        protected IAssetDbQuery AssetDbQuery
        {
            get
            {
                if (_assetDbQuery == null)
                {
                    _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
                }
                return _assetDbQuery;
            }
        }

        protected bool Success
        {
            get { return _success; }
            set { _success = value; }
        }
    }
}
