// Stands in for the DSProjectData COM library (the disc-authoring project model): the TextColor values (with the names of the older type library beside them).
namespace DSProjectData
{
	public enum TextColor
	{
		TEXT_COLOR_DEFAULT = 0,
		TEXT_COLOR_FOCUS = 1,
		TEXT_COLOR_SELECTED = 2,
		tcNORMAL = TEXT_COLOR_DEFAULT,
		tcMOUSEOVER = TEXT_COLOR_FOCUS,
		tcPUSHED = TEXT_COLOR_SELECTED,
	}
}
