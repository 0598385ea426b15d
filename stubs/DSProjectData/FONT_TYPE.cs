// Stands in for the DSProjectData COM library (the disc-authoring project model): the style commands a text takes (a bit turns a style on; the bit shifted by 8 turns it off).
namespace DSProjectData
{
	public enum FONT_TYPE : uint
	{
		FONT_BOLD = 0x0001,
		FONT_ITALIC = 0x0002,
		FONT_UNDERLINE = 0x0004,
		FONT_UNBOLD = 0x0100,
		FONT_UNITIALIC = 0x0200,
		FONT_UNUNDERLINE = 0x0400,
	}
}
