// Stands in for the title-authoring library's text tags: what a menu text is for, kept in the text's Tag.
namespace DVDTitleAuthor.Utility
{
	public enum TextTag : uint
	{
		TextTagNone = 0,
		TextTagMenuTitle = 1,
	}
}
