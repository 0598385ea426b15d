using System;

namespace Braveren.TaltaNia.AssetDb
{
#region Effect Db enumerations.
	/// <summary>
	/// The low bits give the media kind and the 0x10 to 0x80 bits give the usage; an effect may set
	/// several of each.
	/// </summary>
	[Flags]
	public enum DbEffectTypeFlags
	{
		None				= 0,
		Video	            = 0x00000001,
		Audio	            = 0x00000002, 
		UseAsSource         = 0x00000010,
		UseAsFilter         = 0x00000020,
		UseAsTransition     = 0x00000040,
		UseAsQuickEffect	= 0x00000080,
		UseAsMulti			= 0x00000100,
		ImageNotEfficient	= 0x00000200,

		// Names the effect watcher uses for the bits above.
		AllTypesImage		= Video,
		AllTypesAudio		= Audio,
		Single				= UseAsFilter,
		Transition			= UseAsTransition,
		Multi				= UseAsMulti,
		Source				= UseAsSource,
		kDbEffectTypeFilter	= UseAsFilter,
		EffectFlagVideo		= Video,
		EffectFlagAudio		= Audio,

		// The libraries' own effect kinds, each a bit of its own.
		Editor				= 0x00000400,
		InTransition		= 0x00000800,
		OutTransition		= 0x00001000,
		Generator			= 0x00002000,
		EffectClass_Correction	= 0x00004000,
		EffectClass_Component	= 0x00008000,
		EffectClass_Stylize		= 0x00010000,
		Motion				= 0x00020000,
		Look				= 0x00040000,
		eEffectTypeStateless	= 0x00080000,
		eEffectTypeStateful		= 0x00100000,
		EffectFlagApplyTimeline	= 0x00200000,
		EffectFlagApplyMedia	= 0x00400000,
	};
#endregion

	#region Asset Db enumerations.

	/// <summary>
	/// The numeric values may be stored or passed across components, so keep existing numbers when
	/// adding keys and append new ones at the end.
	/// </summary>
	public enum DbRecordSortKey
	{
		Unsorted		=	0,
		DisplayGroup	=	1,
		DisplayName		=	2,
		Rating			=	3,
		CreationDate	=	4,
		ModifiedDate	=	5,
		FileSize		=	6,
		Tags			=	7,
		SystemTags		=	8,
		AssetType		=	9,
		FileExtension	=	10,
		Duration		=	11,
		MissingMedia	=	12,
		VideoCodec		=	13,
		Album			=	14,
		Artist			=	15,
		Genre			=	16,
		DateTaken		=	17,
        FileGroup       =   18,
        ProjectType     =   19,
        Dimensions      =   20,
        FramesPerSecond =   21,

		None			=	Unsorted,
    };

	 public enum DbRecordSortOrder
	 {
		Ascending	= 0,
		Descending	=1,
	 };

	/// <summary>
	/// Independent status bits; DbFileRecord sets and clears Offline itself, and the two music bits
	/// change how its offline check works.
	/// </summary>
	[Flags]
	public enum DbRecordStatusFlags : long
	{
		None						= 0x00000000,

		Offline						= 0x00000001,
		Hidden						= 0x00000002,
		FactoryProvided				= 0x00000004,
		ExclusivePresenter			= 0x00000008,
		HasSceneInformation			= 0x00000010,
		HasCorrection				= 0x00000020,
		HasReplacement				= 0x00000040,
		Damaged						= 0x00000080,
		DamageCheckPending			= 0x00000100,
		ContentLocked				= 0x00000200,
		HasPropertyOverride			= 0x00000400,
        NeedQuickTimePlayer         = 0x00000800,
        TripleScoopMusic            = 0x00001000,
        MuserkMusic                 = 0x00002000,
        HasColor					= 0x00004000,
		OperatorLocked				= 0x00008000,
		FrozenDbData				= 0x00010000,
		UserDataWriteProtected		= 0x00020000,
		LocalUri					= 0x00040000,
		LockPending					= 0x00080000,
		IsKeyframed					= 0x00100000,
		IsCurveSet					= 0x00200000,
		ImportPending				= 0x00400000,
		IgnoreTimeMatch				= 0x00800000,
		FileMetadataPending			= 0x01000000,
		Virtual						= 0x02000000,
		MovIsAudio					= 0x04000000,
		IsDragDrop					= 0x08000000,
		InOriginalLibrary			= 0x10000000,
		InBrowserTree				= 0x20000000,
		ErrPlaceHolder				= 0x40000000,

		// The kind of media a file record holds.
		Master						= 0x080000000,
		Video						= 0x100000000,
		Audio						= 0x200000000,
		Graphic						= 0x400000000,
		InfoPlaylist				= 0x800000000,

		// The multi-camera editor has corrected the file's audio or video.
		MultiCameraAudioCorrected	= 0x1000000000,
		MultiCameraVideoCorrected	= 0x2000000000,
		Deleted						= 0x4000000000,
		ThirdParty					= 0x8000000000,
		ThirdParty2					= 0x10000000000,
		Temporary					= 0x20000000000,
		Protected					= 0x40000000000,
		// The record stands in for another one's media (a proxy file).
		eIsProxyRecord				= 0x80000000000,
		// The file is a performance file: neither played nor previewed.
		Performance_File			= 0x100000000000,
		// The record's file is not on the disk; the library's queries leave such records out.
		OnDisk						= 0x200000000000,
		// The import found the file's audio stream missing.
		AudioMediaMissing			= 0x400000000000,
		// The import errors of the record are not to be shown to the user again.
		DoNotShowErrorDialog		= 0x800000000000,
		// The record is a variation of another record.
		Variation					= 0x1000000000000,
		// The sub-record holds a transcoded copy of its super record's media.
		Transcoded					= 0x2000000000000,
		// The sub-record is a clip of its super record's media, not one of its scenes.
		MediaClip					= 0x4000000000000,
		// The record is marked for an automatic scene detection once its import has completed.
		AutoSceneDetect				= 0x8000000000000,
		// The tag queries leave records with this bit out; the database sets it on none.
		Active						= 0x10000000000000,
		// The effect watcher sets these on the effects the effect manager hands out: present and
		// usable, listed (not an internal operator), of a known usage.
		Available					= 0x20000000000000,
		FullyOnline					= 0x40000000000000,
		Visible						= 0x80000000000000,
		KnownFxType					= 0x100000000000000,
		// The record is a Soundstage music piece; the audio category leaves such records out.
		IsSoundstage				= 0x200000000000000,
		// The record stands for a folder, not a media file (FileStateValue.FsvFolder).
		Folder						= 0x400000000000000,

		// Other names the callers use for the bits above.
		Normal						= None,
		IsOffline					= Offline,
		Invisible					= Hidden,
		FactoryAsset				= FactoryProvided,
		HasScenes					= HasSceneInformation,
		NONE						= None,
		IS_OFFLINE					= Offline,
		DX_OFFLINE					= Offline,
		UnavailableMedia			= Offline,
		Flag10						= HasSceneInformation,
		FileIsReplaced				= HasReplacement,
		IsTripleScoop				= TripleScoopMusic,
		MusicFlag_IsTripleScoop		= TripleScoopMusic,
		IsMuserk					= MuserkMusic,
		// The bits that tell of an import error.
		ErrorFlagsMask				= Damaged,
	}

	#endregion

  /// <summary>
  /// Builds a little-endian four-character code: the first char goes in the low byte.
  /// </summary>
  public class FOURCC
  {
    public static long mmioFOURCC(Char ch0, Char ch1, Char ch2, Char ch3)
    {
      // Each char is cast to byte, so only its low 8 bits are kept. Example: 'A','B','C','D' gives
      // 0x44434241.
      return (((byte)(ch0)) | ((byte)(ch1) << 8) | ((byte)(ch2) << 16) | ((byte)(ch3) << 24));
    }
    public static readonly long CINEFORM  = mmioFOURCC('D', 'H', 'F', 'C');
  }
}
