/*
 * Collects the UID of an existing link and the UID it should now point to for a
 * change-link-to-menu command. Values arrive through write-only setters into nullable fields, and
 * the command reports ready only once both have been supplied.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDChangeLinkToMenuCommand : CBaseDVDCommand, IDVDChangeLinkToMenuCommand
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
            get { return "\"Change Link To Menu\"";}
        }

        public override string Description
        {
            get { return "\"Change Link To Menu\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDChangeLinkToMenuCommand);
        }

        #endregion

        public CDVDChangeLinkToMenuCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // Ready only when both UIDs are set; 0 is accepted as a valid UID because only
            // HasValue is checked.
            return (_linkUID.HasValue && _newTargetLinkUID.HasValue);
        }

        #endregion

        protected uint? _linkUID;
        /// <summary>
        /// The target is held as a uint UID, in the same form as _linkUID.
        /// </summary>
        protected uint? _newTargetLinkUID;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual uint NewTargetLinkUID
        {
            set { _newTargetLinkUID = value; }
        }
    }
}
