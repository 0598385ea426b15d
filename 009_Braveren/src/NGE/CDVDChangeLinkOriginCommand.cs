/*
 * Carries the arguments for changing where a link starts: a target bucket ID, a time position and
 * a link UID, each supplied through a write-only setter. The command reports itself initialized
 * once the bucket and position are present, and its overrides declare no progress reporting and a
 * non-sub command.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDChangeLinkOriginCommand : CBaseDVDCommand, IDVDChangeLinkOriginCommand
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
            get { return "\"Change Link Origin\""; }
        }

        public override string Description
        {
            get { return "\"Change Link Origin\"";}
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDChangeLinkOriginCommand);
        }

        #endregion

        public CDVDChangeLinkOriginCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // _linkUID is left out of this test, so the command counts as ready even when no link
            // UID was given.
            return ((_targetBucketId != null) && _position.HasValue);
        }

        #endregion
        
        protected ID _targetBucketId;

        public virtual ID TargetBucketId
        {
            set { _targetBucketId = value; }
        }

        /// <summary>
        /// Stays empty until LinkUID or Position is assigned, so OnIsInitialized can tell an unset
        /// value from a zero one.
        /// </summary>
        protected uint? _linkUID;
        protected MTime? _position;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual MTime Position
        {
            set { _position = value; }
        }
    }
}
