/*
 * Collects the two values needed to point a link at an anchor: the link's UID and the new target
 * anchor's UID. Both arrive through write-only properties and are stored as nullable, so an unset
 * value can be told apart from a UID of 0.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDChangeLinkToAnchorCommand : CBaseDVDCommand, IDVDChangeLinkToAnchorCommand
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
            get { return "\"Change Link To Anchor\"";}
        }

        public override string Description
        {
            get { return "\"Change Link To Anchor\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDChangeLinkToAnchorCommand);
        }

        #endregion

        public CDVDChangeLinkToAnchorCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // Both UIDs must have been assigned; a value of 0 still counts as set, since only
            // HasValue is tested.
            return (_linkUID.HasValue && _newTargetAnchorUID.HasValue);
        }

        #endregion

        /// <summary>
        /// Empty until the matching setter runs; nothing clears them again once set.
        /// </summary>
        protected uint? _linkUID;
        protected uint? _newTargetAnchorUID;

        public virtual uint LinkUID
        {
            set { _linkUID = value; }
        }

        public virtual uint NewTargetAnchorUID
        {
            set { _newTargetAnchorUID = value; }
        }
    }
}
