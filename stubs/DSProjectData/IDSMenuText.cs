// Stands in for the DSProjectData COM library (the disc-authoring project model): a text on a menu.
namespace DSProjectData
{
	public interface IDSMenuText : IDSMenuElement
	{
		string String { get; set; }
		string Font { get; set; }
		int height { get; set; }
		uint Style { get; set; }
		uint Justify { get; set; }
		TextType TextType { get; set; }
		int CommandIndex { get; set; }
		int IsEditable { get; set; }
		int SelectedStyleId { get; set; }
		uint GetColor(TextColor which);
		void SetColor(TextColor which, uint rgb);
		float GetTextBoxWidth();
	}
}
