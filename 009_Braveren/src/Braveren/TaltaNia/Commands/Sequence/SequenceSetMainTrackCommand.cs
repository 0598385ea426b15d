/*
 * Marks one track, chosen by index, as the main track. The index starts null, and the command is
 * ready only after TrackIndex is set. The edit check returns that readiness without reading the
 * sequence.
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
    class SequenceSetMainTrackCommand : BaseSequenceCommand, ISequenceSetMainTrackCommand 
	{
        UInt32? _trackIndex;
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
                return "\"Set the main track\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Set the main track\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceSetMainTrackCommand);
        }
        #endregion

        public SequenceSetMainTrackCommand() 
        {
        }


		#region BaseCommand overrides

		public override unsafe bool OnCanDoEditSequence( SequenceHandle* iSequence )
		{
			// The sequence pointer is not inspected, so this method does not compare the index
			// with the sequence's tracks.
			return IsInitialized;
		}

		public override bool OnIsInitialized() 
		{
			// Index 0 counts as set. Only the null state means the index is missing.
			return _trackIndex != null;
		}
		#endregion

    	public virtual uint TrackIndex
    	{
    		set { _trackIndex = value; }
    	}
    }
}
