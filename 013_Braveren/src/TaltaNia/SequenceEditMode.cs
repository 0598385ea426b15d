namespace Braveren.TaltaNia
{
	/// <summary>
	/// Each _Trim member sits three places after its base mode, for example Smart 2 and Smart_Trim
	/// 6.
	/// </summary>
	public enum SequenceEditMode
	{
		None, //  0
		Alternate, // 1
		Smart, //2
		Overwrite, //3
		Ripple, //4
		Replace, //5
		Smart_Trim, //6
		Alternate_Trim, //7
		Overwrite_Trim, //8
		Ripple_Trim, //9
		CameraSelect, //10
		// The trim modes of the timeline's smart button, each with a static variant that keeps
		// the neighbours in place.
		In, //11
		Out, //12
		Up, //13
		Specific, //14
		Start, //15
		StaticInTrim, //16
		StaticOutTrim, //17
		StaticUp, //18
		StaticSpecific, //19
		// The modes the editors hand their sequence commands, each a value of its own; Splice
		// ripples every track alike.
		Splice, //20
		ProtectFit, //21
		Clips, //22
		NEW_ASSET, //23
		Vary, //24
		Timeline, //25
		SEM_ORIGINAL, //26
		Edit, //27
		Editor, //28
		Enable, //29
		Immediate, //30
		Commit, //31
		CorrectClip, //32
		DragTransition, //33
		KeyFrame, //34
		ModifiedShared, //35
		SEQ_EDIT_MODE_EFFECTS, //36
		Selected, //37
		Single, //38
		Source, //39
		SyncClips, //40
		TROUGH, //41
		TrackEdit, //42
		Video, //43
		All, //44
		WILDTRACK, //45
		kEditAttachMode, //46
		kEffectEditRecordIn, //47
		kSequenceEditFull, //48
		BeforeRates, //49

		// Spellings used by several parts.
		Normal = Overwrite,
		Insert = Ripple,
		OVERWRITE = Overwrite,
		SmartTrim = Smart,
		Undefined = None
	}
}
