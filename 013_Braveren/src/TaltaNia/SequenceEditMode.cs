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

		// Spellings used by several parts (see DECISIONS.md of the engine core).
		Normal = Overwrite,
		Insert = Ripple,
		OVERWRITE = Overwrite
	}
}
