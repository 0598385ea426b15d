/*
 * Describes a media file in the asset database by its full path. File name, extension and folder
 * are derived from that path on demand and cached until the path changes. Changing the path or any
 * stored field marks the record dirty. The display name follows the file name until it is given
 * another one. The shown group is the group path, or the folder when the group path is empty.
 * UpdateOfflineStatus checks the disk, sets or clears the Offline status bit and, only when the
 * bits changed, passes the record to the IAssetDb service.
 */
using System;
using System.IO;

using Braveren.AppFramework;


namespace Braveren.TaltaNia.AssetDb
{
	[Serializable]
	public class DbFileRecord : DbRecord
	{		
		private string _assetPath;
		/// <summary>
		/// Caches of values derived from _assetPath; null means not computed yet, and the FullPath
		/// setter resets all three.
		/// </summary>
		private string _fileName;
		private string _directoryName;
		private string _fileExtension;
		private long _fileSize;

		private string _videoCodec;

		// Audio file metadata
		private string _album;
		private string _artist;		
		private string _genre;

		private string _dateTaken;
		private string _datetakenyear;

		// Assetdb standarts...
		private uint _filePixelX;
		private uint _filePixelY;

		/// <summary>
		/// When not empty, this is shown as the group instead of the file's folder.
		/// </summary>
		private string _groupPath;
		private Guid _groupID;


		/// <summary>
		/// The display name comes from the path right away, e.g. "C:\Clips\Beach.mp4" gives
		/// "Beach.mp4".
		/// </summary>
		public DbFileRecord( uint type, string path ) : base( type )
		{
			_assetPath = path;
			DisplayName = FileName;
			GroupID = Guid.Empty;
		}

		public DbFileRecord( DbFileRecord srcRecord ) : base( srcRecord )
		{
			_assetPath = srcRecord._assetPath;
			_fileName = srcRecord._fileName;
			_directoryName = srcRecord._directoryName;
			_fileExtension = srcRecord._fileExtension;
			_fileSize = srcRecord._fileSize;

			_videoCodec = srcRecord._videoCodec;
			
			_album = srcRecord._album;
			_artist = srcRecord._artist;
			_genre = srcRecord._genre;

			_dateTaken = srcRecord._dateTaken;
			_datetakenyear = srcRecord._datetakenyear;

			_filePixelX = srcRecord._filePixelX;
			_filePixelY = srcRecord._filePixelY;

			_groupPath = srcRecord._groupPath;
			_groupID = srcRecord.GroupID;
		}


		public override string DisplayName
		{
			get
			{ 
				// The base name is null only if a caller assigned null; the file name then stands
				// in.
				return base.DisplayName ?? FileName; 
			}

			set
			{
				base.DisplayName = value;
			}
		}

		public string FileName
		{
			get
			{
				if ( _fileName == null )
				{
					_fileName = Path.GetFileName( _assetPath );
				}
				return _fileName; 
			}
		}

		public string FileExtension
		{ 
			get
			{
				if ( _fileExtension == null )
				{
					_fileExtension = Path.GetExtension( _assetPath );
				}
				return _fileExtension; 
			}
		}

		public string FullPath
		{
			get { return _assetPath; }
			set 
			{
				// Keep the display name in step with the file name if it is not user defined.

				bool trackFileName = String.Compare( DisplayName, FileName, true ) == 0;

				// Tracking is decided before the caches are cleared, and the comparison ignores
				// case. With path "C:\a\Clip.mp4" and display name "clip.MP4", setting
				// "D:\b\Take2.mov" renames the record to "Take2.mov", while a display name such as
				// "Holiday" stays.
				_assetPath = value;
				_fileName = null;
				_fileExtension = null;
				_directoryName = null;

				if ( trackFileName )
				{
					DisplayName = FileName;
				}

				MarkDirty();
			}
		}

		public string DirectoryName
		{
			get
			{
				if ( _directoryName == null )
				{
					_directoryName = Path.GetDirectoryName( _assetPath );
				}
				return _directoryName;
			}
		}

		public override string DisplayGroupName
		{
			// The group path wins when set; otherwise the folder of the path is shown, so change
			// GroupPath or FullPath to change what this returns.
			get
			{
				if ( String.IsNullOrEmpty( _groupPath ) )
				{
					return DirectoryName;
				}
				return _groupPath;
			}

			set
			{
			}
		}

		public string GroupPath
		{
			get { return _groupPath; }
			set
			{
				_groupPath = value;
				MarkDirty();
			}
		}

		public long FileSize
		{
			get { return _fileSize; }
			set
			{
				_fileSize = value;
				MarkDirty();
			}
		}

		public string VideoCodec
		{
			get { return _videoCodec; }
			set
			{
				_videoCodec = value;
				MarkDirty();
			}
		}

		public string Album
		{
			get { return _album; }
			set
			{
				_album = value;
				MarkDirty();
			}
		}

		public string Artist
		{
			get { return _artist; }
			set
			{
				_artist = value;
				MarkDirty();
			}
		}

		public string Genre
		{
			get { return _genre; }
			set
			{
				_genre = value;
				MarkDirty();
			}
		}

		public string DateTaken
		{
			get { return _dateTaken; }
			set
			{
				_dateTaken = value;
				MarkDirty();
			}
		}

		public string DateTakenYear
		{
			get { return _datetakenyear; }
			set
			{
				_datetakenyear = value;
				MarkDirty();
			}
		}

		public uint FilePixelX
		{
			get { return _filePixelX; }
			set
			{
				_filePixelX = value;
				MarkDirty();
			}
		}

		public uint FilePixelY
		{
			get { return _filePixelY; }
			set
			{
				_filePixelY = value;
				MarkDirty();
			}
		}


		public Guid GroupID
		{
			get { return _groupID; }
			set
			{
				_groupID = value;
				MarkDirty();
			}
		}

		//
		// Check if the associated file exists.  If not, set its offline status
		// and notify the assetdb.
		//
		public override void UpdateOfflineStatus()
		{
			DbRecordStatusFlags savedFlags = StatusFlags;

			// Streamed music records whose path is a web address have no local file to check, so
			// their bits are left as they are.
			if ( IgnoreOfflineStatus() )
			{
				return;
			}

			if ( File.Exists( _assetPath ) )
			{
				StatusFlags &= ~DbRecordStatusFlags.Offline;
			}
			else
			{
				StatusFlags |= DbRecordStatusFlags.Offline;
			}

			if ( savedFlags != StatusFlags )
			{
				//
				// Parent should act on the asset db offline "content changed too".
				//
				if ( (StatusFlags & DbRecordStatusFlags.Offline) == 0 )
				{
					// Record was offline and is currently available.
					// Update the date of the record so queries can catch changes.
					ModificationTime = DateTime.Now;
				}
				// Only a change of bits reaches the database, so checking an unchanged file costs
				// one disk lookup and no update.
				PublicInterface.Get<IAssetDb>().UpdateRecord( this );
            }
		}

		private bool IgnoreOfflineStatus()
		{ 
			// Check if is Muserk / TripleScoop asset and it is not saved yet
			if ( ( StatusFlags & DbRecordStatusFlags.TripleScoopMusic ) != 0 || 
				 ( StatusFlags & DbRecordStatusFlags.MuserkMusic ) != 0 )
			{
				if ( !String.IsNullOrEmpty( FullPath ) )
				{
					return FullPath.StartsWith( "http" );
				}
			}
			return false;
		}
	}
}
