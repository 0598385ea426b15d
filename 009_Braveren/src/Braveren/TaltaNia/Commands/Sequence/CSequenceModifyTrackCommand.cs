/*
 * Describes changes to one track and routes the edit through the base sequence edit. The changes
 * cover name, collapse and protect state, categories, metadata, expanded state, a toggle and an
 * object rename. Most optional changes are held in nullable fields so that an unset value can be
 * told apart from false. The command is ready once a track index is set and at least one of name,
 * metadata, collapse, protect, categories or expanded is present. OnDoEditSequence traces when
 * that debug level is active, then calls OnCanDoEditSequence, which reaches base.OnDoEditSequence.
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
    class CSequenceModifyTrackCommand : BaseSequenceTracksCommand, ISequenceModifyTrackCommand 
	{
        /// <summary>
        /// This field stays null until TrackIndex is set, and OnIsInitialized returns false while
        /// it is null.
        /// </summary>
        UInt32? _trackIndex;
		bool? _collapse;
		bool? _protect;
		/// <summary>
		/// This is a plain bool, so it always has a value and does not count toward readiness.
		/// </summary>
		bool _toggle;
		string _name;
		SourceCategories? _categories;
		string _metadata;
        bool? _expanded;
        bool? _renameObject;
        ID _renameObjectID;
		#region BaseCommand overrides
        
        public override bool ProvidesProgress
        {
            get { return false; }
        }

        public override bool SubCommand
        {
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
                return "\"Modify Track\"";
            }
        }

        public override string Description
        {
            get
            {
                return "\"Modify Track\"";
            }
        }

        public override System.Type GetPublicType()
        {
            return typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceModifyTrackCommand);
        }
        #endregion

        public CSequenceModifyTrackCommand() 
        {
			_toggle = false;
        }

		#region Public Methods

		public virtual string TrackName 
		{
			set
			{
				_name = value;
			}
		}

		public virtual bool Collapse 
		{
			set
			{
				_collapse = value;
			}
		}

		public virtual bool Protect 
		{
			set
			{
				_protect = value;
			}
		}

		public virtual bool Toggle 
		{
			set
			{
				_toggle = value;
			}
		}

		public virtual SourceCategories Categories 
		{
			set
			{
				_categories = value;
			}
		}

		public virtual string Metadata 
		{
			set
			{
				_metadata = value;
			}
		}

		public virtual bool Expanded 
		{
			set
			{
				_expanded = value;
			}
		}

        public virtual bool RenameObject
        {
            set
            {
                _renameObject = value;
            }
        }

        public virtual ID RenameObjectID
        {
            set
            {
                _renameObjectID = value;
            }
        }
				
        #endregion

		#region BaseCommand overrides

		/// <summary>
		/// The engine's edit that modifies the track; OnDoEditSequence hands its work on to it.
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
				DebugLog.Trace( 345, 3u, "CSequenceModifyTrackCommand::OnDoEditSequence" + " " + "" );
			}

			// The trace comes first, and then the work goes through OnCanDoEditSequence to the
			// base edit.
			return OnCanDoEditSequence( iSequence );
		}

		public override bool OnIsInitialized() 
		{
			// Example: with TrackIndex set and only Protect = false given, _protect is non-null
			// and the command is ready. With TrackIndex set and only RenameObject given, it is not
			// ready, because the rename and toggle fields are outside this check.
			if ( _trackIndex != null )
			{
				return _metadata != null || _name != null || _collapse != null || _protect != null || _categories != null ||
					_expanded != null;
			}

			return false;
		}
		#endregion

    	public virtual uint TrackIndex
    	{
    		set { _trackIndex = value; }
    	}
    }
}
