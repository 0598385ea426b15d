/*
 * Gathers what is needed to point a link at a time position: the link's UID, the new position, and
 * the ID of the bucket holding that position. OnIsInitialized accepts the command only when all
 * three are set and the bucket ID is not marked invalid, so callers must assign NewTargetBucketId
 * with a usable ID.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDChangeLinkToPositionCommand : CBaseDVDCommand, IDVDChangeLinkToPositionCommand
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
            get { return "\"Change Link To Position\"";}
        }

        public override string Description
        {
            get { return "\"Change Link To Position\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDChangeLinkToPositionCommand);
        }

        #endregion

        public CDVDChangeLinkToPositionCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // The null test must come first: && short-circuits, so IsInvalid is never called on a
            // null bucket ID.
            return (_linkUID.HasValue && _newTargetPosition.HasValue
                && _newTargetBucket != null && !_newTargetBucket.IsInvalid());
        }

        #endregion

        protected uint? _linkUID;
        protected MTime? _newTargetPosition;
        /// <summary>
        /// A reference type, so null rather than HasValue shows that no bucket was set.
        /// </summary>
        protected ID _newTargetBucket;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual MTime NewTargetPosition
        {
            set { _newTargetPosition = value; }
        }

        public virtual ID NewTargetBucketId
        {
            set { _newTargetBucket = value; }
        }
    }
}
