// Stands in for the DSProjectData COM library (the disc-authoring project model): the TextJustifyFlags values (with the names of the older type library beside them).
namespace DSProjectData
{
	public enum TextJustifyFlags
	{
		TEXT_JUSTIFY_FLAG_LEFT = 0,
		TEXT_JUSTIFY_FLAG_CENTER = 1,
		TEXT_JUSTIFY_FLAG_RIGHT = 2,
		TEXT_JUSTIFY_FLAG_WORDWRAP = 4,
		TEXT_JUSTIFY_FLAG_CHAR_WRAP = 8,
		tjLeft = TEXT_JUSTIFY_FLAG_LEFT,
		tjCenter = TEXT_JUSTIFY_FLAG_CENTER,
		tjRight = TEXT_JUSTIFY_FLAG_RIGHT,
		tjGutter = 3,
	}
}
