/*
 * Abstract base for asset database records, holding a numeric id and Guid, display data, times,
 * rating, status bits, user tags and per-class system tags. Every property setter here calls
 * MarkDirty. Records start dirty, copies take the source's bit, and MarkClean is the only way to
 * clear it. The copy constructor builds new tag lists so edits on a copy stay off the source. Tag
 * collections are created lazily; accessors that hand out a changeable list mark the record dirty,
 * while the enumerable ones do not.
 */
using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
	[Serializable]
	public abstract class DbRecord
	{
		public static readonly uint InvalidId = uint.MaxValue;

		private uint _assetType;
		private string _displayName = "undefined";
		private DateTime _modificationTime;
		private DateTime _creationTime;
		private string _comment = "";
		private MTime _duration = MTime.Unassigned;
		private MTime _frameLength = MTime.Unassigned;
		private MTime _thumbnailTime = 0;
		private int _rating;

		private Guid _guid;
		private uint _id;

		/// <summary>
		/// Starts true, so a newly built record counts as unsaved until MarkClean is called.
		/// </summary>
		private bool _isDirty = true;

		/// <summary>
		/// Null until first access. HasTags and HasSystemTags report whether these were ever
		/// created, not whether they hold entries.
		/// </summary>
		private List<string> _tags = null;
		private DbRecordStatusFlags _statusFlags;
		private Dictionary<string, IList<string>> _systemTags = null;
		private Guid _crc;
		private bool _isFavorites;
		private bool _isPurchase;
		private string _purchasedID = String.Empty;
        // Use this string to store the thumbnails url. 
        private string _thumbnailUrl = String.Empty;

		protected IAssetTypeRegistry AssetTypeRegistry => _assetTypeRegistry;

		/// <summary>
		/// Fetched once, when the type is first used, and shared by all records; later publication
		/// of the registry does not change this value.
		/// </summary>
		private static IAssetTypeRegistry _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

		public DbRecord( uint assetTypeId )
		{
			_assetType = assetTypeId;
		}

		public override int GetHashCode()
		{
			// The hash follows the Guid, so changing Guid while the record is a key in a hashed
			// set or dictionary makes it unfindable there.
			return _guid.GetHashCode();
		}

		public DbRecord( DbRecord srcRecord )
		{
			_assetType = srcRecord._assetType;
			_displayName = srcRecord._displayName;
			_modificationTime = srcRecord._modificationTime;
			_creationTime = srcRecord._creationTime;
			_rating = srcRecord._rating;
			_guid = srcRecord._guid;
			_id = srcRecord._id;
			_statusFlags = srcRecord._statusFlags;
			_isDirty = srcRecord._isDirty;
			_duration = srcRecord._duration;
			_frameLength = srcRecord._frameLength;
			_thumbnailTime = srcRecord._thumbnailTime;
			_crc = srcRecord._crc;
			_comment = srcRecord._comment;
			_isFavorites = srcRecord._isFavorites;
			_isPurchase = srcRecord._isPurchase;
			_purchasedID = srcRecord._purchasedID;
            _thumbnailUrl = srcRecord._thumbnailUrl;

			if ( srcRecord._tags != null )
			{
				// New lists, so adding or removing tags on the copy leaves the source unchanged;
				// the strings themselves are shared.
				_tags = new List<string>( srcRecord._tags );
			}

			if ( srcRecord._systemTags != null )
			{
				_systemTags = new Dictionary<string, IList<string>>();
				foreach ( KeyValuePair<string, IList<string>> kvp in srcRecord._systemTags )
				{
					_systemTags.Add( kvp.Key, new List<string>( kvp.Value ) );
				}
			}
		}


		public bool IsDirty 
		{
			get { return _isDirty; }
		}


		public uint AssetType
		{
			get { return _assetType; }
			set
			{
				_assetType = value;
				MarkDirty();
			}
		}

		
		public uint Id 
		{
			get { return _id; }
			set
			{
				_id = value;
				MarkDirty();
			}
		}

		
		public Guid Guid
		{
			get { return _guid; }
			set
			{
				_guid = value;
				MarkDirty();
			}
		}


		public virtual string DisplayName
		{
			get { return _displayName; }
			set
			{
				_displayName = value;
				MarkDirty();
			}
		}

        public virtual bool IsFavorites
		{
			get { return _isFavorites; }
			set
			{
				_isFavorites = value;
				MarkDirty();
			}
		}

		public DateTime CreationTime
		{
			get { return _creationTime; }
			set
			{
				_creationTime = value;
				MarkDirty();
			}
		}

		public DateTime ModificationTime
		{
			get { return _modificationTime; }
			set
			{
				_modificationTime = value;
				MarkDirty();
			}
		}


		public string Comment
		{
			get { return _comment; }
			set
			{
				_comment = value;
				MarkDirty();
			}
		}

		public MTime Duration
		{
			get { return _duration; }
			set
			{
				_duration = value;
				MarkDirty();
			}
		}

		public MTime FrameLength
		{
			get { return _frameLength; }
			set
			{
				_frameLength = value;
				MarkDirty();
			}
		}

		public MTime ThumbnailTime
		{
			get { return _thumbnailTime; }
			set
			{
				_thumbnailTime = value;
				MarkDirty();
			}
		}

		public int Rating
		{
			get { return _rating; }
			set
			{
				_rating = value;
				MarkDirty();
			}
		}

		public IList<string> TagList
		{
			get
			{
				// Marks the record dirty because the caller gets the live list and may change it;
				// use Tags to only read.
				GetTagList();
				MarkDirty();
				return _tags;
			}
		}

		public IEnumerable<string> Tags
		{
			// Reading through Tags still creates an empty list, so HasTags turns true afterwards.
			get { return GetTagList(); }
		}

		private List<string> GetTagList()
		{
			if ( _tags == null )
			{
				_tags = new List<string>();
			}

			return _tags;
		}

		public bool HasTags
		{
			get { return _tags != null; }
		}

		//
		// Allow the records opportunity to perform event specific updating.
		// For example, a file type record can check if its file is available.
		//
		public virtual void UpdateOfflineStatus()
		{
		}

		public DbRecordStatusFlags StatusFlags
		{
			get { return _statusFlags; }
			set
			{
				_statusFlags = value;
				MarkDirty();
			}
		}

		/// <summary>
		/// Hands out the live list for the class id and marks the record dirty; GetSystemTags reads
		/// without marking.
		/// </summary>
		public IList<string> GetSystemTagList( string systemTagClassId )
		{
			IList<string> value = GetSystemTagsInternal( systemTagClassId );
			MarkDirty();
			return value;
		}

		public IEnumerable<string> GetSystemTags( string systemTagClassId )
		{
			return GetSystemTagsInternal( systemTagClassId );
		}

		private IList<string> GetSystemTagsInternal( string systemTagClassId )
		{
			// Even a read adds an empty list under the class id, so SystemTagClassIds lists it
			// afterwards; a null id throws from the dictionary.
			if ( _systemTags == null )
			{
				_systemTags = new Dictionary<string, IList<string>>();
			}

			IList<string> list;

			if ( !_systemTags.TryGetValue( systemTagClassId, out list ) )
			{
				list = new List<string>();
				_systemTags[ systemTagClassId ] = list;
			}

			return list;
		}

		public IEnumerable<string> SystemTagClassIds
		{
			get
			{
				if ( _systemTags == null )
				{
					_systemTags = new Dictionary<string, IList<string>>();
				}

				return _systemTags.Keys;
			}
		}
		
		public bool HasSystemTags
		{
			get { return _systemTags != null; }
		}

		protected void MarkDirty()
		{
			_isDirty = true;
		}

		public void MarkClean()
		{
			_isDirty = false;
		}

		public abstract string DisplayGroupName
		{
			get;
			set;
		}

		public Guid Crc
		{
			get { return _crc; }
			set
			{
				_crc = value;
				MarkDirty();
			}
		}

		public bool IsPurchase
		{
			get { return _isPurchase; }
			set
			{
				_isPurchase = value;
				MarkDirty();
			}
		}

		public string PurchasedID
		{
			get { return _purchasedID; }
			set
			{
				_purchasedID = value;
				MarkDirty();
			}
		}

        public string ThumbnailURL
        {
            get { return _thumbnailUrl; }
            set
            {
                _thumbnailUrl = value;
                MarkDirty();
            }
        }
    }

	// A marker class to indicate that a pattern instance will be used
	// to find a record.
	public abstract class DbRecordKeyPattern
	{
		/// <summary>
		/// Protected, so only subclasses such as the file, effect and subclip patterns can be
		/// built.
		/// </summary>
		protected DbRecordKeyPattern()
		{
		}
	}
}
