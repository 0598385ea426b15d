/*
 * Holds the inputs for creating a link to a menu: the link UID and a target link UID. Each is set
 * through a write-only property into a nullable field, and the command reports ready once both are
 * present.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDCreateLinkToMenuCommand : CBaseDVDCommand, IDVDCreateLinkToMenuCommand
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
            get { return "\"Create Link To Menu\"";}
        }

        public override string Description
        {
            get { return "\"Create Link To Menu\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDCreateLinkToMenuCommand);
        }

        #endregion

        public CDVDCreateLinkToMenuCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // Both UIDs must be assigned; a value of 0 is accepted, since only HasValue is tested.
            return (_linkUID.HasValue && _targetLinkUID.HasValue);
        }

        #endregion

        protected uint? _linkUID;
        /// <summary>
        /// The target is held as a uint UID, in the same form as _linkUID.
        /// </summary>
        protected uint? _targetLinkUID;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual uint TargetLinkUID
        {
            set { _targetLinkUID = value; }
        }
    }
}
