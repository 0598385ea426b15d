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
		EndLayer,

		// The Home and End keys of the text edit mode: the start and end of the cursor's line.
		StartOfLine,
		EndOfLine
	};
}
