/*
 * Gathers the inputs for creating a link to a time position: the link UID, the target position and
 * the ID of the bucket containing it. OnIsInitialized requires all three and rejects a bucket ID
 * that reports itself invalid, so the bucket setter must receive a usable ID.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDCreateLinkToPositionCommand : CBaseDVDCommand, IDVDCreateLinkToPositionCommand
    {
        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            get { return false; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "\"Create Link To Position\"";}
        }

        public override string Description
        {
            get { return "\"Create Link To Position\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDCreateLinkToPositionCommand);
        }

        #endregion

        public CDVDCreateLinkToPositionCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // The null check on _targetBucket precedes IsInvalid, and && short-circuits, so
            // IsInvalid is never called on a null ID.
            return (_linkUID.HasValue && _targetPosition.HasValue && _targetBucket != null && !_targetBucket.IsInvalid());
        }

        #endregion

        protected uint? _linkUID;
        protected MTime? _targetPosition;
        /// <summary>
        /// A reference type, so null rather than HasValue signals that no bucket was set.
        /// </summary>
        protected ID _targetBucket;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual MTime TargetPosition
        {
            set { _targetPosition = value; }
        }

        public virtual ID TargetBucketId
        {
            set { _targetBucket = value; }
        }
    }
}
