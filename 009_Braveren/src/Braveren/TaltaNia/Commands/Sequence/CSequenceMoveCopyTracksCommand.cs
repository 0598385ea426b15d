/*
 * Moves or copies a track from one index to a target index through the base sequence edit. A new
 * command copies by default, and callers set Copy = false to move instead. The command is ready
 * only when both TrackIndex and TargetIndex are given. As with the other track edits,
 * OnDoEditSequence traces first and then reaches base.OnDoEditSequence through
 * OnCanDoEditSequence.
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
    class CSequenceMoveCopyTracksCommand : BaseSequenceCommand, ISequenceMoveCopyTracksCommand 
	{
		/// <summary>
		/// Both indices start null, and OnIsInitialized needs both of them to have values.
		/// </summary>
		UInt32? _trackIndex, _targetIndex;
		bool _copy;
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
                return "\"Move/Copy Track\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Move/Copy Track\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceMoveCopyTracksCommand);
        }
        #endregion

        public CSequenceMoveCopyTracksCommand()
        {
			// A command that never has Copy set therefore performs a copy.
			_copy = true;
        }

		#region Public Methods

		public virtual bool Copy 
		{
			set
			{
				_copy = value;
			}
		}

        #endregion

		#region BaseCommand overrides

		/// <summary>
		/// The engine's edit that moves or copies the track; OnDoEditSequence hands its work on to it.
		/// </summary>
		public override unsafe bool OnCanDoEditSequence( SequenceHandle* iSequence )
		{
			return base.OnDoEditSequence( iSequence );
		}

		public override unsafe bool OnDoEditSequence( SequenceHandle* iSequence )
		{
			if ( ResDebug.Is_wPrintf_User_Level_Active( 345, 3u ) )
			{
				DebugLog.Trace( 345, 3u, "CSequenceMoveCopyTracksCommand::OnDoEditSequence" + " " + "" );
			}

			// The call goes through the override above, so the base edit runs after the trace.
			return OnCanDoEditSequence( iSequence );
		}

		public override bool OnIsInitialized() 
		{
			// Only presence is tested. Equal source and target indices, such as 2 and 2, still
			// pass.
			return _trackIndex.HasValue && _targetIndex.HasValue;
		}
		#endregion

    	public virtual uint TargetIndex
    	{
    		set { _targetIndex = value; }
    	}

    	public virtual uint TrackIndex
    	{
    		set { _trackIndex = value; }
    	}
    }
}
