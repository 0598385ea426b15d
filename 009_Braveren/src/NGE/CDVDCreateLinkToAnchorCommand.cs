/*
 * Holds the inputs for creating a link to an anchor: the link UID and the target anchor UID. Each
 * is set through a write-only property into a nullable field, and the command reports ready once
 * both are present, including UIDs of 0.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDCreateLinkToAnchorCommand : CBaseDVDCommand, IDVDCreateLinkToAnchorCommand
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
            get { return "\"Create Link To Anchor\"";}
        }

        public override string Description
        {
            get { return "\"Create Link To Anchor\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDCreateLinkToAnchorCommand);
        }

        #endregion

        public CDVDCreateLinkToAnchorCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // Only presence is checked; whether either UID names an existing link or anchor is not
            // tested here.
            return (_linkUID.HasValue && _targetAnchorUID.HasValue);
        }

        #endregion

        protected uint? _linkUID;
        /// <summary>
        /// Empty until TargetAnchorUID is assigned, which keeps an unset target distinct from UID
        /// 0.
        /// </summary>
        protected uint? _targetAnchorUID;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual uint TargetAnchorUID
        {
            set { _targetAnchorUID = value; }
        }
    }
}
