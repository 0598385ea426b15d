// Stands in for the DSProjectData COM library (the disc-authoring project model): the TextStyle values.
namespace DSProjectData
{
	public enum TextStyle
	{
		TEXT_STYLE_REGULAR = 0,
		TEXT_STYLE_BOLD = 1,
		TEXT_STYLE_ITALIC = 2,
		TEXT_STYLE_UNDERLINE = 4,
	}
}
