// Stands in for the DSProjectData COM library (the disc-authoring project model): a menu.
namespace DSProjectData
{
	public interface IDSMenu
	{
		int ID { get; }
		uint Tag { get; set; }
		int BackgroundMute { get; set; }
		int BackgroundAudioMute { get; set; }
		string Label { get; set; }
		string Background { get; set; }
		int TemplateID { get; set; }
		int ElementCount { get; }
		string GetButtonPosition();
		IDSMenuElement GetMenuElement(int index);
	}
}
