namespace Braveren.TaltaNia
{
	/// <summary>
	/// This is the highlight style for a DVD button.
	/// </summary>
	public enum DVDButtonHighlightType
	{
		Alpha,    
		Box,
		Underline,
		// How much of the button the highlight covers.
		portion,
		plus,
		full
	};
}
