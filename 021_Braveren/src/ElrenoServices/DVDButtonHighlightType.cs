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
		full,
		// The highlights the menu button editor offers: the button's animated thumbnail, a highlight
		// the user draws, and none.
		kDVDHighlight_AnimatedThumb,
		kDVDHighlight_UserDefined,
		kDVDHighlight_None
	};
}
