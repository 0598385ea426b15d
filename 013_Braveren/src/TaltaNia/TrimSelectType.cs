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
		Closest
	}
}
