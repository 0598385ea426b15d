/*
 * Holds the parameters of a DVD command that adjusts the start or end of program chains, collected
 * through write-only setters and reported to the command framework through overridden flags.
 * Callers set BucketId, NewPosition, SnapFrames and AdjustStart before the command counts as
 * initialized, while AnchorUID is optional. CustomCommandInfo reads the new position back out, so
 * it should only be queried after those setters have run.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;

namespace NGE
{
    [Serializable]
    class CDVDAdjustProgramCommand : CBaseDVDCommand, IDVDAdjustProgramCommand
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
            get { return "\"Adjust beginning or end of program chain(s)\"";}
        }

        public override string Description
        {
            get { return "\"Adjust beginning or end of program chain(s)\""; }
        }

        #region CBaseCommand Members

        public override Type GetPublicType()
        {
            return typeof(IDVDAdjustProgramCommand);
        }

        #endregion

        public CDVDAdjustProgramCommand()
        {
        }

        public override bool OnIsSimulateAbsolute()
        {
            return true;
        }

        public override bool OnIsInitialized()
        {
            // All four required values must be present: a null bucket ID or any nullable that was
            // never assigned fails the check, and _anchorUID is not consulted at all.
            return ((_bucketId != null) && _newPosition.HasValue && _snapFrames.HasValue && _adjustStart.HasValue);
        }

        /// <summary>
        /// Null, for the reference field, or no value, for the nullable fields, means the matching
        /// setter has not been called yet, which lets OnIsInitialized tell an unset value from zero
        /// or false.
        /// </summary>
        protected ID _bucketId;
        protected MTime? _newPosition;
        protected int? _snapFrames;
        protected bool? _adjustStart;
        protected uint? _anchorUID;

        public virtual ID BucketId
        {
            set { _bucketId = value; }
        }

        public virtual int SnapFrames
        {
            set { _snapFrames = value; }
        }

        public virtual bool AdjustStart
        {
            set { _adjustStart = value; }
        }

        public override Braveren.AppFramework.CommandInfo CustomCommandInfo
        {
            get
            {
                // Runs before _newPosition.Value, which throws InvalidOperationException when the
                // position was never set.
                ThrowIfNotInitialized();
                MTime newPosition = _newPosition.Value;
                return new CPositionCommandInfo(GetPublicType(), QuerySuccess(), UniqueId, Simulate, ExecutionMode, newPosition);
            }
        }

        public virtual uint AnchorUID
        {
            set { _anchorUID = value; }
        }

        public virtual MTime NewPosition
        {
            set { _newPosition = value; }
        }
    }
}
