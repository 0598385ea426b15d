/*
 * Carries a volume change for one object on one track. It holds a position, a snap range, a
 * volume, track and object indices, and a flag to force a key frame. Position, snap range, volume
 * and both indices must all be set before the command is ready. The key-frame flag, written
 * through bAddKeyframe, starts false and is not part of that check. The edit check is passed on to
 * OnDoEditSequence.
 */
#region Using directives
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
#endregion

namespace Braveren.TaltaNia.Commands.Sequence
{
    [Serializable]
    class SequenceTrackKnobCommand : BaseSequenceCommand, ISequenceTrackKnobCommand 
	{
        UInt32? _trackIndex;
        UInt32? _objIndex;
        MTime _Position;
        MTime _SnapRange;
        /// <summary>
        /// This field is nullable so that a volume of 0 can be told apart from no volume given.
        /// </summary>
        double? _Volume;
        bool _bForceKeyframe;

		#region BaseCommand overrides
        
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
            get
            {
                return "\"Modify the volume of a clip\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Modify the volume of a clip\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceTrackKnobCommand);
        }
        #endregion

        public SequenceTrackKnobCommand()
        {
            // Both times start unassigned, so OnIsInitialized fails until Position and SnapRange
            // are set.
            _Position = MTime.Unassigned;
            _SnapRange = MTime.Unassigned;
            _bForceKeyframe = false;
        }

		#region Public Methods

		public virtual MTime Position 
		{
			set
			{
				_Position = value;
			}
		}

		public virtual MTime SnapRange 
		{
			set
			{
				_SnapRange = value;
			}
		}

		public virtual double Volume 
		{
			set
			{
				_Volume = value;
			}
		}

		public virtual bool bAddKeyframe
        {
            set
            {
                _bForceKeyframe = value;
            }
        }

        #endregion

		#region BaseCommand overrides

		public override unsafe bool OnCanDoEditSequence( SequenceHandle* iSequence )
		{
			// This class does not override OnDoEditSequence, so the inherited implementation
			// answers the check.
			return OnDoEditSequence(iSequence);
		}

		public override bool OnIsInitialized() 
		{
			// Example: if every value except SnapRange is set, SnapRange stays unassigned and the
			// method returns false.
			if ( _Position.IsAssigned && _SnapRange.IsAssigned && _Volume != null && _trackIndex != null && _objIndex != null )
				return true;
            return false;
		}
		#endregion

    	public virtual uint TrackIndex
    	{
    		set { _trackIndex = value; }
    	}

    	public virtual uint ObjectIndex
    	{
    		set { _objIndex = value; }
    	}
    }
}
