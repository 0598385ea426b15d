/*
 * Carries the settings for inserting one track: a name, an index, a level and whether the track is
 * a matte. The setters are write-only, and the command is ready once a name has been given. Index
 * and level fall back to UInt32.MaxValue, and matte to false, when the caller leaves them out. The
 * command never reports itself as a sub-command.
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
    class CSequenceInsertTrackCommand : BaseSequenceCommand, ISequenceInsertTrackCommand 
		{
        string _name;
        uint _index, _level;
        bool _matte;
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
                return "\"Insert Track\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Insert Track\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceInsertTrackCommand);
        }
        #endregion

        public CSequenceInsertTrackCommand()
        {
            // Neither field is nullable, so both start at UInt32.MaxValue (4294967295) when the
            // caller sets neither. OnIsInitialized does not check them.
            _index = _level = UInt32.MaxValue;
            _matte = false;
        }

		#region Public Methods

		public virtual uint Index 
		{
			set
			{
				_index = value;
			}
		}

		public virtual uint Level 
		{
			set
			{
				_level = value;
			}
		}

		public virtual bool Matte 
		{
			set
			{
				_matte = value;
			}
		}

		public virtual string TrackName 
		{
			set
			{
				_name = value;
			}
		}

        #endregion

		public override bool OnIsInitialized() 
		{
			// Only null is rejected, so an empty name still makes the command ready.
			return _name != null;
		}

    }
}
