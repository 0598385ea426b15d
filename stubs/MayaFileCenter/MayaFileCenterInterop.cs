// Stand-in for the native media database library: keeps records and tags in a file under the
// folder given at start-up, evaluates the XML query language and sends change notifications.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

public static class MayaFileCenterInterop
{
	public const string DatabaseFileName = "FileCenter.db.xml";

	private static readonly object _lock = new object();
	private static FcDatabaseFile _data;
	private static string _file;
	private static FcNotifyProc _notify;
	private static IntPtr _context;
	private static readonly ManualResetEvent _started = new ManualResetEvent( false );
	private static readonly ManualResetEvent _finished = new ManualResetEvent( true );

	/// <summary>
	/// Starts a session on the database in directory (the user's application data when null);
	/// loading runs in the background and ends with a StartUpCompleted or StartUpFailed notification.
	/// </summary>
	public static bool fc_api_startup( ManagedFileHandle directory, FcNotifyProc notify, IntPtr context )
	{
		string dir = directory;
		if ( String.IsNullOrEmpty( dir ) )
		{
			dir = DefaultDirectory();
		}
		lock ( _lock )
		{
			_notify = notify;
			_context = context;
			_file = Path.Combine( dir, DatabaseFileName );
			_started.Reset();
			_finished.Reset();
		}
		ThreadPool.QueueUserWorkItem( delegate
		{
			FcNotificationReason reason = FcNotificationReason.StartUpCompleted;
			try
			{
				Directory.CreateDirectory( dir );
				FcDatabaseFile data = new FcDatabaseFile();
				if ( File.Exists( _file ) )
				{
					using ( FileStream s = File.OpenRead( _file ) )
					{
						data = (FcDatabaseFile)new XmlSerializer( typeof( FcDatabaseFile ) ).Deserialize( s );
					}
				}
				lock ( _lock )
				{
					_data = data;
				}
			}
			catch ( Exception )
			{
				reason = FcNotificationReason.StartUpFailed;
			}
			_started.Set();
			Notify( new FcNotification { Reason = reason } );
		} );
		return true;
	}

	public static bool fc_api_wait_for_startup( uint timeoutMs )
	{
		return _started.WaitOne( timeoutMs == uint.MaxValue ? Timeout.Infinite : (int)timeoutMs, false );
	}

	public static void fc_api_sync_shutdown()
	{
		lock ( _lock )
		{
			_data = null;
			_notify = null;
			_started.Reset();
			_finished.Set();
		}
	}

	public static bool fc_api_wait_for_finish( uint timeoutMs )
	{
		return _finished.WaitOne( timeoutMs == uint.MaxValue ? Timeout.Infinite : (int)timeoutMs, false );
	}

	/// <summary>
	/// Deletes the database file of directory (the default one when null); the session must be shut down.
	/// </summary>
	public static void fc_api_purge( ManagedFileHandle directory )
	{
		string dir = directory;
		string file = Path.Combine( String.IsNullOrEmpty( dir ) ? DefaultDirectory() : dir, DatabaseFileName );
		if ( File.Exists( file ) )
		{
			File.Delete( file );
		}
	}

	/// <summary>
	/// Stores a copy of the record, without its tags, under a new id (and a new guid when it has none); returns the id,
	/// or uint.MaxValue when no session is open.
	/// </summary>
	public static uint fc_api_add_record( FcRecord record )
	{
		FcRecord stored = record.Copy();
		stored.Tags = new List<string>();
		lock ( _lock )
		{
			if ( _data == null )
			{
				return uint.MaxValue;
			}
			stored.Id = _data.NextId++;
			if ( stored.Guid == Guid.Empty )
			{
				stored.Guid = Guid.NewGuid();
			}
			_data.Records.Add( stored );
			Save();
		}
		Notify( new FcNotification { Reason = FcNotificationReason.RecordAdded, RecordIds = { stored.Id } } );
		return stored.Id;
	}

	public static bool fc_api_update_record( FcRecord record )
	{
		lock ( _lock )
		{
			int index = IndexOf( record.Id );
			if ( index < 0 )
			{
				return false;
			}
			// The record's tags are set with fc_api_set_record_tags.
			FcRecord stored = record.Copy();
			stored.Tags = _data.Records[ index ].Tags;
			_data.Records[ index ] = stored;
			Save();
		}
		Notify( new FcNotification { Reason = FcNotificationReason.RecordChanged, RecordIds = { record.Id } } );
		return true;
	}

	/// <summary>
	/// Removes the record and the sub-clip records that refer to it.
	/// </summary>
	public static bool fc_api_delete_record( uint recordId )
	{
		FcNotification note = new FcNotification { Reason = FcNotificationReason.RecordDeleted };
		lock ( _lock )
		{
			int index = IndexOf( recordId );
			if ( index < 0 )
			{
				return false;
			}
			Guid guid = _data.Records[ index ].Guid;
			foreach ( FcRecord r in _data.Records.ToArray() )
			{
				if ( r.Id == recordId || ( r.Kind == FcRecordKind.Sub && r.SuperGuid == guid ) )
				{
					_data.Records.Remove( r );
					note.RecordIds.Add( r.Id );
				}
			}
			Save();
		}
		Notify( note );
		return true;
	}

	/// <summary>
	/// Replaces the tags of a record; tags new to the database are added to its tag list.
	/// </summary>
	public static bool fc_api_set_record_tags( uint recordId, string[] tags )
	{
		List<string> added = new List<string>();
		bool changed;
		lock ( _lock )
		{
			int index = IndexOf( recordId );
			if ( index < 0 )
			{
				return false;
			}
			FcRecord r = _data.Records[ index ];
			changed = r.Tags.Count != tags.Length;
			foreach ( string tag in tags )
			{
				changed |= !r.HasTag( tag );
				if ( FindTag( tag ) < 0 )
				{
					_data.Tags.Add( tag );
					added.Add( tag );
				}
			}
			r.Tags = new List<string>( tags );
			Save();
		}
		foreach ( string tag in added )
		{
			Notify( new FcNotification { Reason = FcNotificationReason.TagAdded, TagName = tag } );
		}
		if ( changed )
		{
			Notify( new FcNotification { Reason = FcNotificationReason.RecordChanged, RecordIds = { recordId } } );
		}
		return true;
	}

	public static uint[] fc_api_all_records()
	{
		lock ( _lock )
		{
			return _data == null ? new uint[ 0 ] : _data.Records.ConvertAll( r => r.Id ).ToArray();
		}
	}

	public static uint[] fc_api_find_sub_records( Guid superGuid )
	{
		lock ( _lock )
		{
			return _data == null ? new uint[ 0 ] : _data.Records.FindAll( r => r.Kind == FcRecordKind.Sub && r.SuperGuid == superGuid ).ConvertAll( r => r.Id ).ToArray();
		}
	}

	public static FcRecord fc_api_get_record( uint recordId )
	{
		lock ( _lock )
		{
			int index = IndexOf( recordId );
			return index < 0 ? null : _data.Records[ index ].Copy();
		}
	}

	public static uint fc_api_find_guid( Guid guid )
	{
		lock ( _lock )
		{
			if ( _data != null )
			{
				foreach ( FcRecord r in _data.Records )
				{
					if ( r.Guid == guid )
					{
						return r.Id;
					}
				}
			}
			return uint.MaxValue;
		}
	}

	/// <summary>
	/// Ids of the records matching the expression in store order; false for an empty or malformed
	/// expression or without a session.
	/// </summary>
	public static bool fc_api_query( ManagedFileHandle expression, out uint[] recordIds )
	{
		recordIds = new uint[ 0 ];
		FcQuery query;
		try
		{
			query = new FcQuery( expression );
		}
		catch ( FormatException )
		{
			return false;
		}
		List<uint> ids = new List<uint>();
		lock ( _lock )
		{
			if ( _data == null )
			{
				return false;
			}
			foreach ( FcRecord r in _data.Records )
			{
				if ( query.Matches( r ) )
				{
					ids.Add( r.Id );
				}
			}
		}
		recordIds = ids.ToArray();
		return true;
	}

	public static bool Qualify( ManagedFileHandle expression, uint recordId )
	{
		FcRecord record = fc_api_get_record( recordId );
		if ( record == null )
		{
			return false;
		}
		try
		{
			return new FcQuery( expression ).Matches( record );
		}
		catch ( FormatException )
		{
			return false;
		}
	}

	public static string[] fc_api_get_tags()
	{
		lock ( _lock )
		{
			return _data == null ? new string[ 0 ] : _data.Tags.ToArray();
		}
	}

	public static bool fc_api_query_tag( ManagedFileHandle tag )
	{
		lock ( _lock )
		{
			return _data != null && FindTag( tag ) >= 0;
		}
	}

	public static bool fc_api_add_tag( ManagedFileHandle tag )
	{
		string name = tag;
		lock ( _lock )
		{
			if ( _data == null || String.IsNullOrEmpty( name ) )
			{
				return false;
			}
			if ( FindTag( name ) >= 0 )
			{
				return true;
			}
			_data.Tags.Add( name );
			Save();
		}
		Notify( new FcNotification { Reason = FcNotificationReason.TagAdded, TagName = name } );
		return true;
	}

	/// <summary>
	/// Deletes the tag and takes it off every record that carries it.
	/// </summary>
	public static bool fc_api_delete_tag( ManagedFileHandle tag )
	{
		string name = tag;
		FcNotification note = new FcNotification { Reason = FcNotificationReason.TagDeleted, TagName = name };
		lock ( _lock )
		{
			int index = _data == null ? -1 : FindTag( name );
			if ( index < 0 )
			{
				return false;
			}
			_data.Tags.RemoveAt( index );
			foreach ( FcRecord r in _data.Records )
			{
				if ( r.Tags.RemoveAll( t => String.Compare( t, name, StringComparison.OrdinalIgnoreCase ) == 0 ) > 0 )
				{
					note.RecordIds.Add( r.Id );
				}
			}
			Save();
		}
		Notify( note );
		return true;
	}

	/// <summary>
	/// Renames the tag on the tag list and on every record; when the new name already exists the
	/// two tags are merged.
	/// </summary>
	public static bool fc_api_rename_tag( ManagedFileHandle tag, ManagedFileHandle newTag )
	{
		string name = tag;
		string newName = newTag;
		FcNotification note = new FcNotification { Reason = FcNotificationReason.TagRenamed, TagName = newName, OldTagName = name };
		lock ( _lock )
		{
			int index = _data == null ? -1 : FindTag( name );
			if ( index < 0 || String.IsNullOrEmpty( newName ) )
			{
				return false;
			}
			_data.Tags.RemoveAt( index );
			if ( FindTag( newName ) < 0 )
			{
				_data.Tags.Add( newName );
			}
			foreach ( FcRecord r in _data.Records )
			{
				if ( r.Tags.RemoveAll( t => String.Compare( t, name, StringComparison.OrdinalIgnoreCase ) == 0 ) > 0 )
				{
					if ( !r.HasTag( newName ) )
					{
						r.Tags.Add( newName );
					}
					note.RecordIds.Add( r.Id );
				}
			}
			Save();
		}
		Notify( note );
		return true;
	}

	/// <summary>
	/// Creates the sub-clip records of a master record, one for each span between the given cut
	/// offsets (in seconds) and one for the whole clip when none are given.
	/// </summary>
	public static unsafe int fc_api_create_subclips( Guid masterGuid, double* cutOffsets, int cutCount )
	{
		uint masterId = fc_api_find_guid( masterGuid );
		FcRecord master = fc_api_get_record( masterId );
		if ( master == null )
		{
			return 0;
		}
		List<double> cuts = new List<double> { 0 };
		for ( int i = 0; i < cutCount; i++ )
		{
			cuts.Add( cutOffsets[ i ] );
		}
		cuts.Add( master.Duration );
		for ( int i = 0; i + 1 < cuts.Count; i++ )
		{
			FcRecord sub = new FcRecord
			{
				Kind = FcRecordKind.Sub,
				AssetType = master.AssetType,
				SuperGuid = masterGuid,
				SubIdPath = new int[] { i + 1 },
				DisplayName = master.DisplayName + " " + ( i + 1 ),
				ClipIn = cuts[ i ],
				ClipOut = cuts[ i + 1 ],
				Duration = cuts[ i + 1 ] - cuts[ i ],
				CreationTime = DateTime.Now,
				ModificationTime = DateTime.Now,
			};
			fc_api_add_record( sub );
		}
		return cuts.Count - 1;
	}

	/// <summary>
	/// Splits the master's sub-clip at path at the given time (seconds): the sub-clip ends there and a
	/// new one, returned, runs on to its old end. uint.MaxValue when the time is not inside it.
	/// </summary>
	public static uint fc_api_split_subclip( Guid masterGuid, int[] subIdPath, double time )
	{
		FcRecord sub = FindSubClip( masterGuid, subIdPath );
		if ( sub == null || time <= sub.ClipIn || time >= sub.ClipOut )
		{
			return uint.MaxValue;
		}
		int nextId = 1;
		foreach ( uint id in fc_api_find_sub_records( masterGuid ) )
		{
			FcRecord other = fc_api_get_record( id );
			nextId = Math.Max( nextId, other.SubIdPath[ other.SubIdPath.Length - 1 ] + 1 );
		}
		FcRecord second = sub.Copy();
		second.Id = 0;
		second.Guid = Guid.Empty;
		second.SubIdPath = (int[])sub.SubIdPath.Clone();
		second.SubIdPath[ second.SubIdPath.Length - 1 ] = nextId;
		second.ClipIn = time;
		second.Duration = second.ClipOut - time;
		sub.ClipOut = time;
		sub.Duration = time - sub.ClipIn;
		fc_api_update_record( sub );
		uint secondId = fc_api_add_record( second );
		fc_api_set_record_tags( secondId, sub.Tags.ToArray() );
		return secondId;
	}

	/// <summary>
	/// Joins the second sub-clip, which must start where the first ends, to the first and removes it.
	/// </summary>
	public static bool fc_api_combine_subclips( Guid masterGuid, int[] firstPath, int[] secondPath )
	{
		FcRecord first = FindSubClip( masterGuid, firstPath );
		FcRecord second = FindSubClip( masterGuid, secondPath );
		if ( first == null || second == null || first.ClipOut != second.ClipIn )
		{
			return false;
		}
		first.ClipOut = second.ClipOut;
		first.Duration = first.ClipOut - first.ClipIn;
		fc_api_update_record( first );
		return fc_api_delete_record( second.Id );
	}

	private static FcRecord FindSubClip( Guid masterGuid, int[] subIdPath )
	{
		foreach ( uint id in fc_api_find_sub_records( masterGuid ) )
		{
			FcRecord sub = fc_api_get_record( id );
			if ( sub.SubIdPath != null && subIdPath != null && sub.SubIdPath.Length == subIdPath.Length && Same( sub.SubIdPath, subIdPath ) )
			{
				return sub;
			}
		}
		return null;
	}

	private static bool Same( int[] a, int[] b )
	{
		for ( int i = 0; i < a.Length; i++ )
		{
			if ( a[ i ] != b[ i ] )
			{
				return false;
			}
		}
		return true;
	}

	private static string DefaultDirectory()
	{
		return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "FileCenter" );
	}

	private static int IndexOf( uint recordId )
	{
		if ( _data != null )
		{
			for ( int i = 0; i < _data.Records.Count; i++ )
			{
				if ( _data.Records[ i ].Id == recordId )
				{
					return i;
				}
			}
		}
		return -1;
	}

	private static int FindTag( string tag )
	{
		return _data.Tags.FindIndex( t => String.Compare( t, tag, StringComparison.OrdinalIgnoreCase ) == 0 );
	}

	private static void Save()
	{
		string temp = _file + ".tmp";
		using ( FileStream s = File.Create( temp ) )
		{
			new XmlSerializer( typeof( FcDatabaseFile ) ).Serialize( s, _data );
		}
		if ( File.Exists( _file ) )
		{
			File.Delete( _file );
		}
		File.Move( temp, _file );
	}

	/// <summary>
	/// Calls the session's callback outside the lock, on the thread that made the change.
	/// </summary>
	private static void Notify( FcNotification note )
	{
		FcNotifyProc notify;
		IntPtr context;
		lock ( _lock )
		{
			notify = _notify;
			context = _context;
		}
		if ( notify == null )
		{
			return;
		}
		GCHandle handle = GCHandle.Alloc( note );
		try
		{
			notify( context, (uint)note.Reason, GCHandle.ToIntPtr( handle ) );
		}
		finally
		{
			handle.Free();
		}
	}
}
