namespace Braveren.ElrenoServices
{
	/// <summary>
	/// This is the highlight style for a DVD button.
	/// </summary>
	public enum DVDButtonHighlightType
	{
		Alpha,    
		Box,
		Underline
	};
}
