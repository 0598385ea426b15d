// Stands in for the DSProjectData COM library (the disc-authoring project model): the button kinds a button's Tag holds, as bits.
namespace DSProjectData
{
	public enum ButtonTypes
	{
		BTN_TYPE_EMPTY = 0x00,
		BUTTON_TYPE_MAIN_NAV = 0x01,
		BUTTON_TYPE_PREVIOUS_NAV = 0x02,
		BUTTON_TYPE_TITLE_NAV = 0x04,
		BUTTON_TYPE_INTRO = 0x40,
		Navigational = 0x0F,
		Chapter = 0x20,
	}
}
