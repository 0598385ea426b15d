/*
 * Holds the name of a narrator track to add. The command is ready once a name is set. Its edit
 * check returns the inherited IsInitialized and does not read the sequence handle, so nothing is
 * checked against the sequence in this class.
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
    class SequenceAddNarratorTrackCommand : BaseSequenceCommand, ISequenceAddNarratorTrackCommand
    {
        string _trackName;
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
                return "\"Add Narrator Track\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Add Narrator Track\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceAddNarratorTrackCommand);
        }
        #endregion

        public SequenceAddNarratorTrackCommand() 
        {
        }


		#region BaseCommand overrides

		public override unsafe bool OnCanDoEditSequence( SequenceHandle* iSequence )
		{
			// iSequence is not read here, and the answer rests entirely on the inherited
			// IsInitialized.
			return IsInitialized;
		}

		public override bool OnIsInitialized() 
		{
			// Only null is rejected, so an empty name still counts as given.
			return _trackName != null;
		}
		#endregion

    	/// <summary>
    	/// This setter is the only way to set the name, and it is the one field readiness depends
    	/// on.
    	/// </summary>
    	public virtual string TrackName
    	{
    		set { _trackName = value; }
    	}
    }
}
