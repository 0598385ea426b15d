/*
 * Carries what is needed to change the duration of a title clip object on the timeline: the
 * object's ID, the new duration and an instance id. Callers fill three write-only properties. The
 * command reports itself initialized, and editable, only when all three are present and the ID is
 * not invalid. It is not a sub-command and reports no progress.
 */
using System;
using Braveren.TaltaNia;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.PixiePro.Services.ServerUtils.Sequence
{
    [Serializable]
    class CSetSequenceTitleDurationTitleCommand : BaseSequenceCommand, ISetSequenceTitleDurationTitleCommand
    {
        /// <summary>
        /// The duration and instance id are nullable, so "never set" differs from any real value;
        /// the constructor also nulls the ID explicitly.
        /// </summary>
        protected ID _titleObjId;
        protected MTime? _duration;
        protected int? _instanceId;

        public override bool ProvidesProgress
        {
            get {
                return false;
            }
        }
            public override bool SubCommand {
            get {
                return false;
            }
        }
        public override bool ProtectDocumentVesion
        {
            get {
                return false;
            }
        }

        public override string Name { get { return "\"Set Duration of clip object on the timeline\""; } }
        public override string Description { get { return "\"Set Duration of clip object on the timeline\""; } }

        #region Base Commands

        #endregion

        #region Construction

        public CSetSequenceTitleDurationTitleCommand()
        {
            _titleObjId = null;
        }
        #endregion

        #region Virtual Implementation

        public override Type GetPublicType()
        {
            return typeof(ISetSequenceTitleDurationTitleCommand);
        }
        /// <summary>
        /// Write-only; any int, including 0 or a negative number, makes the instance id count as
        /// set.
        /// </summary>
        public virtual int InstanceId
        {
            set
            {
                _instanceId = value;
            }
        }

        #endregion

        #region State Methods
        [return: MarshalAs(UnmanagedType.I1)]
        unsafe public override bool OnCanDoEditSequence(SequenceHandle* iSequence)
        {
            // Calls OnIsInitialized directly, so whether the edit can be done equals readiness,
            // and the sequence handle is not inspected.
            return OnIsInitialized();
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public override bool OnIsInitialized()
        {
            // The null test comes first, so an unset ID short-circuits before IsInvalid is called
            // on it.
            return ((_titleObjId != null) && !_titleObjId.IsInvalid() && (_duration != null) 
                && (_instanceId != null));
        }
        #endregion

        /// <summary>
        /// Assigning wraps the value in the nullable field, so after any set the _duration != null
        /// test passes.
        /// </summary>
        public virtual MTime Duration
        {
            set { _duration = value; }
        }

        public virtual ID TitleObjId
        {
            set { _titleObjId = value; }
        }
    }
}
