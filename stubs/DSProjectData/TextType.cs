// Stands in for the DSProjectData COM library (the disc-authoring project model): the TextType values (with the names of the older type library beside them).
namespace DSProjectData
{
	public enum TextType
	{
		TEXT_TYPE_STAND_ALONE = 0,
		TEXT_TYPE_SUBMENU = 1,
		TEXT_TYPE_BUTTON = 2,
		ctUSER = TEXT_TYPE_STAND_ALONE,
		ctSUBMENU = TEXT_TYPE_SUBMENU,
	}
}
