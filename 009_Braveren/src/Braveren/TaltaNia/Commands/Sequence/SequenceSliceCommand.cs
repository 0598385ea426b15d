/*
 * Carries the settings for slicing the sequence at a time position. Besides the position it holds
 * an optional track index, a ripple amount with its own on/off flag, flags for key-frame handling,
 * and a sub-command flag. Only the position decides readiness, so SetPosition must be called
 * before the command counts as initialized. Every other setting has a default. The edit check
 * returns that readiness without reading the sequence.
 */
#region Using directives
using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;
#endregion


namespace Braveren.TaltaNia.Commands.Sequence
{
    [Serializable]
    class SequenceSliceCommand : BaseSequenceCommand, ISequenceSliceCommand 
    {
        /// <summary>
        /// This field has no initializer, so it keeps its default until Ripple is set. DoRipple is
        /// a separate flag.
        /// </summary>
        MTime _ripple;
        MTime _position;
		
		/// <summary>
		/// UInt32.MaxValue stays here when TrackIndex is never set. Readiness does not look at this
		/// field.
		/// </summary>
		uint _trackIndex = UInt32.MaxValue;

        bool _isSubcommand = false;
        bool _doRipple = false;
        bool _isNeedFilterkeyFrameTimeOffset = false;
        bool _needRemovePAZKeyframe = false;
		#region BaseCommand overrides
        
        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            // Returns the value written through IsSubcommand, which starts false.
            get { return _isSubcommand; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get
            {
                return  "\"Slice Sequence\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Slice Sequence\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceSliceCommand);
        }
        #endregion

        public SequenceSliceCommand()
        {
            // The position starts unassigned so that the command is not ready until SetPosition
            // runs.
            _position = MTime.Unassigned;
        }

        #region Public Methods

        public virtual void SetPosition(MTime position)
        {
            _position = position;
        }

		public virtual uint TrackIndex
        {
            set
            {
                _trackIndex = value;
            }
        }

        public virtual bool IsSubcommand
        {
            set { _isSubcommand = value; }
        }

        public virtual bool DoRipple
        {
            set { _doRipple = value; }
        }

        public virtual MTime Ripple
        {
            set { _ripple = value; }
        }
		
        public virtual bool IsNeedFilterkeyFrameTimeOffset
        {
            set { _isNeedFilterkeyFrameTimeOffset = value; }
        }

        public virtual bool NeedRemovePAZKeyframe
        {
            set { _needRemovePAZKeyframe = value; }
        }
            
        #endregion

        #region Overrides

        public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
        {
            // iSequence is not read, so the result is the inherited IsInitialized.
            return IsInitialized;
        }

        public override bool OnIsInitialized()
        {
            // Example: a new command returns false. After SetPosition with an assigned time it
            // returns true, whatever the track index, ripple or key-frame flags hold.
            return _position.IsAssigned;
        }
        #endregion

    }
}
