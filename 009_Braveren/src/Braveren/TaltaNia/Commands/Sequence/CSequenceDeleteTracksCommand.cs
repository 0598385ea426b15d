/*
 * Collects the indices of tracks to delete and runs the deletion through the base sequence edit.
 * Callers queue indices with AddTrackIndex before the command runs, and it counts as initialized
 * once at least one index is queued. OnDoEditSequence writes a trace line when that debug level is
 * active and then calls OnCanDoEditSequence. That method reaches base.OnDoEditSequence, so both
 * entry points end in the same base edit.
 */
#region Using directives
using System;
using System.Collections.Generic;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
#endregion


namespace Braveren.TaltaNia.Commands.Sequence
{
    [Serializable]
    class CSequenceDeleteTracksCommand : BaseSequenceTracksCommand, ISequenceDeleteTracksCommand 
	{
        /// <summary>
        /// Indices are kept in the order AddTrackIndex received them, and duplicates stay as given.
        /// </summary>
        List<UInt32> _indices;
        bool? _expanded;
		UInt32? _trackIndex;
		#region BaseCommand overrides
        
        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
            // Returns the flag set through the inherited SubCommand setter, which is false unless
            // a caller changed it.
            get { return _IsSub; }
        }

        public override bool ProtectDocumentVesion
        {
            get { return false; }
        }

        public override string Name
        {
            get
            {
                return "\"Delete Track\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Delete Track\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceDeleteTracksCommand);
        }
        #endregion

        public CSequenceDeleteTracksCommand()
        {
            _indices = new List<UInt32>();
        }

		#region Public Methods

		public virtual bool Expanded 
		{
			set
			{
				_expanded = value;
			}
		}

        #endregion

		#region BaseCommand overrides

		/// <summary>
		/// The engine's edit that deletes the tracks; OnDoEditSequence hands its work on to it.
		/// </summary>
		public override unsafe bool OnCanDoEditSequence( SequenceHandle* iSequence )
		{
			return base.OnDoEditSequence( iSequence );
		}

		public override unsafe bool OnDoEditSequence( SequenceHandle* iSequence )
		{
			// The trace string is built only when level 3 of this channel is active.
			if ( ResDebug.Is_wPrintf_User_Level_Active( 345, 3u ) )
			{
				DebugLog.Trace( 345, 3u, "CSequenceDeleteTracksCommand::OnDoEditSequence" + " " + "" );
			}

			// The trace is written first, and then the call goes through the override above to
			// reach the base edit.
			return OnCanDoEditSequence( iSequence );
		}

		public override bool OnIsInitialized() 
		{
			// Only the queued list decides readiness. TrackIndex and Expanded play no part here.
			return _indices.Count != 0;
		}
		#endregion

    	public virtual uint TrackIndex
    	{
    		set { _trackIndex = value; }
    	}

    	public virtual void AddTrackIndex(uint index)
    	{
    		_indices.Add(index);
    	}
    }
}
