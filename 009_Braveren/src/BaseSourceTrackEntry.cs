/*
 * Plain data types for per-clip track information and its cache: a bag of public time, trim, flag
 * and speed fields, a physical in/out pair fixed at construction, a settable list of track
 * sections, and a cache entry that bundles one of each. None of these types validates or derives
 * anything, and every reference member reads null until a caller assigns it. rtiTrack declares a
 * uint-keyed dictionary of these cache entries and empties it whenever its track object changes.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Collections.Generic;

	#region BaseSourceTrackEntry

	/// <summary>
	/// Every field is public and writable with no checks. Any ordering among the MTime values, or
	/// agreement between a bool and the value it goes with, is kept only by whoever fills the
	/// entry.
	/// </summary>
	public class BaseSourceTrackEntry
	{
		public MTime	tMarkIn; 
		public MTime	tMarkOut; 
		public MTime	tFadeIn; 
		public MTime	tFadeOut;
		public MTime	tOverlapIn; 
		public MTime	tOverlapOut;
		public MTime	tDuration; 
		public MTime	tRecOut;
		public MTime	tRecFadeIn; 
		public MTime	tRecFadeOut; 
		public MTime	tClipIn; 
		public MTime	tClipOut; 
		public MTime	tRecIn;
		public uint		dwFlags; 
		public uint		uTrimIn; 
		public uint		uTrimOut;
		public bool		bIgnoreTrimIn; 
		public bool		bIgnoreTrimOut;
		public MTime	tIgnoreTrimInPos;
		public MTime	tIgnoreTrimOutPos;
		public int		zOrder;
		public bool		bSelected;
		public bool		bFadeOut;
		public bool		bFadeIn;
		public bool		bOvrTrim;
		public bool		bRipTrim;

		/// <summary>
		/// bSpeed and dSpeed are independent fields. dSpeed keeps its last written value, 0.0 by
		/// default, whatever bSpeed says.
		/// </summary>
		public bool     bSpeed;
		public double   dSpeed;

		public SpeedMode SpeedMode;

		public SpeedOptions SpeedOptions;
		public uint		ObjId_Clip;
	}
	
	#endregion BaseSourceTrackEntry

	#region BaseSourcePhysInOut

	/// <summary>
	/// The pair is set once by the constructor and exposed read-only. Because the fields are
	/// protected, only a subclass can change them afterwards.
	/// </summary>
	public class BaseSourcePhysInOut
	{
		#region Members

		protected MTime _tPhysIn;
		protected MTime _tPhysOut;

		#endregion Members

		#region Contructor - Destructor

		public BaseSourcePhysInOut(MTime physIn, MTime physOut)
		{
			this._tPhysIn = physIn;
			this._tPhysOut = physOut;
		}

		#endregion Contructor - Destructor
		
		#region Properties

		public MTime PhysIn
		{
			get { return _tPhysIn; }
		}

		public MTime PhysOut
		{
			get { return _tPhysOut; }
		}	
	
		#endregion Properties
	}

	#endregion BaseSourcePhysInOut

	#region BaseSourceTrackSections

	/// <summary>
	/// The setter stores the caller's list reference itself, so later edits to that list show
	/// through TrackSections.
	/// </summary>
	public class BaseSourceTrackSections
	{
		#region Members

		protected IList<ITrackSection> _trackSections;

		#endregion Members

		#region Properties

		public IList<ITrackSection> TrackSections 
		{ 
			get { return this._trackSections; }
			set { this._trackSections = value; }
		}
		#endregion Properties
	}

	#endregion BaseSourceTrackSections

	#region BaseSourceCacheEntry

	/// <summary>
	/// Each property is a plain pass-through to its field. ClipRangeInfo and FreezeSections share a
	/// type but are separate slots that are set independently.
	/// </summary>
	public class BaseSourceCacheEntry
	{
		#region Members

		protected BaseSourceTrackEntry _trackEntry;
		protected BaseSourcePhysInOut _physInOut;
		protected BaseSourceTrackSections _clipRangeInfo;
		protected BaseSourceTrackSections _freezeSections;

		#endregion Members

		#region Properties

		public BaseSourceTrackEntry TrackEntry
		{
			get { return this._trackEntry; }
			set { this._trackEntry = value; }
		}

		public BaseSourcePhysInOut PhysInOut
		{
			get { return this._physInOut; }
			set { this._physInOut = value; }
		}

		public BaseSourceTrackSections ClipRangeInfo
		{
			get { return this._clipRangeInfo; }
			set { this._clipRangeInfo = value; }
		}

		public BaseSourceTrackSections FreezeSections
		{
			get { return this._freezeSections; }
			set { this._freezeSections = value; }
		}


		#endregion Properties
	}

	#endregion BaseSourceCacheEntry
