/*
 * Holds the single anchor UID that a delete-return command acts on, set through the write-only
 * AnchorUID property. The command is ready as soon as that UID has been assigned, including a UID
 * of 0, and its overrides declare no progress reporting and a non-sub command.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDDeleteReturnCommand : CBaseDVDCommand, IDVDDeleteReturnCommand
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
            get { return "\"Delete Return\"";}
        }

        public override string Description
        {
            get { return "\"Delete Return\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDDeleteReturnCommand);
        }

        #endregion

        public CDVDDeleteReturnCommand()
        {
        }

        #region CBaseCommand Members

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // Presence is the only rule; the UID's value is not checked.
            return _anchorUID.HasValue;
        }

        #endregion

        protected uint? _anchorUID;

        public virtual uint AnchorUID
        {
            set { _anchorUID = value; }
        }
    }
}
