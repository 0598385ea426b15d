namespace Braveren.TaltaNia
{
	/// <summary>
	/// Normal is 0, the default trim selection.
	/// </summary>
	public enum TrimSelectType
	{
		Normal,
		Add,
		Exclusive,
		ClosestAll,
		Closest,
		// Adding the trim points of a whole track, a clip or a range; the trim editor's choice.
		AddTrack,
		AddClip,
		AddRange,
		TrimEditor,
		AddPoint = Add
	}
}
