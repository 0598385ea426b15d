using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Kinds of change reported through IAssetDbQuery.AssetDbChanged; None is the default value of
	/// the enum.
	/// </summary>
	public enum AssetDbChangedAction
	{
		None,

		/// <summary>Occurs when a session has been started.</summary>
		StartSession,

		/// <summary>Occurs when a session has failed to start.</summary>
		StartSessionFailed,

		/// <summary>Occurs when a session has been started and contents have been initialized.</summary>
		StartSessionCompleted,

		/// <summary>Occurs when a session has been ended.</summary>
		EndSession,

		/// <summary>Occurs when a session has been ended.</summary>
		EndSessionCompleted,

		/// <summary>Occurs when database maintenance has failed.</summary>
		MaintenanceFailed,

		/// <summary>Occurs when a record has been added.</summary>
		RecordAdded,

		/// <summary>Occurs when a record has been changed.</summary>
		RecordChanged,

		/// <summary>Occurs when a record has been deleted.</summary>
		RecordDeleted,

		/// <summary>Occurs when a effect tag has been added.</summary>
		TagAdded,

		/// <summary>Occurs when a effect tag has been deleted.</summary>
		TagDeleted,

		/// <summary>Occurs when a effect tag has been renamed.</summary>
		TagRenamed,

		// Other names the callers use for the actions above.
		StartUpCompleted = StartSessionCompleted,
		StartUpFailed = StartSessionFailed,
		DBStarted = StartSessionCompleted,
		AddedFile = RecordAdded,
		RefsResolved = RecordAdded,
		AddNew = RecordAdded,
		Insert = RecordAdded,
		// A record's data, name, place, status or tags changed.
		Change = RecordChanged,
		Changed = RecordChanged,
		Update = RecordChanged,
		UpdateExisting = RecordChanged,
		ObjectsChanged = RecordChanged,
		ItemRenamed = RecordChanged,
		ItemMoved = RecordChanged,
		RecordRenamed = RecordChanged,
		RecordStatusChanged = RecordChanged,
		TagsAdded = RecordChanged,
		TagsRemoved = RecordChanged,
		TagsModified = RecordChanged,
		Delete = RecordDeleted,
		TagCreated = TagAdded,
		// The contents are all there once a session has started, and gone once it has ended.
		FinishInsert = StartSessionCompleted,
		Clear = EndSessionCompleted,
		ClearingDb = EndSessionCompleted,
	}


	/// <summary>
	/// Payload for catalogue change events; the tag fields are filled only by the tag constructors
	/// and stay null otherwise.
	/// </summary>
	public abstract class AssetDbChangedEventArgs : EventArgs
	{
		private IList<uint> _recordIds;
		private AssetDbChangedAction _action;
		private string _tagName;

		#region changed event related properties
		private string _oldTagName;	
		private string _tagSysClassId;	
		private string _oldTagSysClassId;	
		#endregion //changed event

		public AssetDbChangedEventArgs( AssetDbChangedAction action ) 
		{
			_action = action; 
			// An empty list rather than null, so handlers can enumerate RecordIds without a null
			// check.
			_recordIds = new List<uint>( 0 );		}	


		public AssetDbChangedEventArgs( AssetDbChangedAction action, IList<uint> recordIds )
		{			
			// A null recordIds is replaced by an empty list; a non-null list is kept by reference,
			// so later changes by the caller show through.
			_action = action; _recordIds = recordIds != null ? recordIds : new List<uint>( 0 );		}	



		/// <summary>
		/// Chains to the record-list constructor first, so the null-to-empty rule for RecordIds
		/// still holds.
		/// </summary>
		public AssetDbChangedEventArgs( AssetDbChangedAction action, IList<uint> recordIds, string tagName, string oldTagName ) : this( action, recordIds )
		{			
			_tagName = tagName; _oldTagName = oldTagName;		}	

		public AssetDbChangedEventArgs( AssetDbChangedAction action, IList<uint> recordIds, string tagName, string tagSysClassId, string oldTagName, string oldTagSysClassId ) : this( action, recordIds )
		{			
			_tagName = tagName; 
			_tagSysClassId = tagSysClassId;
			_oldTagName = oldTagName;
			_oldTagSysClassId = oldTagSysClassId;
		}	



		public AssetDbChangedAction Action 
		{ 
			get { return _action; }
			set { _action = value; }
		}

		public IList<uint> RecordIds 
		{
			get { return _recordIds; }
			private set { _recordIds = value; }
		}

		#region changed event related properties

		public string TagName 
		{
			get { return _tagName; }
			set { _tagName = value; }
		}
		public string TagSysClassId 
		{
			get { return _tagSysClassId; }
			set { _tagSysClassId = value; }
		}

		public string OldTagName 
		{
			get { return _oldTagName; }
			set { _oldTagName = value; }
		}

		public string OldTagSysClassId 
		{
			get { return _oldTagSysClassId; }
			set { _oldTagSysClassId = value; }
		}

		#endregion //changed event


		/// <summary>
		/// Compares the action and all four tag fields but not RecordIds, so events about different
		/// records with the same tag change count as a match. other must not be null.
		/// </summary>
		public virtual bool Match( AssetDbChangedEventArgs other )
		{
			return (_action == other._action && _tagName == other._tagName && _oldTagName == other._oldTagName && _tagSysClassId == other._tagSysClassId && _oldTagSysClassId == other._oldTagSysClassId) ;
		}
	}
}
