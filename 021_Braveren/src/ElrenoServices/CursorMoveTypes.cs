namespace Braveren.TaltaNia
{
	/// <summary>
	/// These are the ways the text cursor can move.
	/// </summary>
	public enum CursorMoveTypes
	{
		LeftWord,
		LeftLetter,
		RightWord,
		RightLetter,
		UpLine,
		DownLine,
		MousePosition,
		StartLayer,
		EndLayer
	};
}
