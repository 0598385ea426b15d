// Stands in for the DSProjectData COM library (the disc-authoring project model): an element placed on a menu.
namespace DSProjectData
{
	public interface IDSMenuElement
	{
		int ID { get; }
		uint Tag { get; set; }
		float Rotation { get; set; }
		FloatRect GetExtent();
		void GetPosition(out float x, out float y);
		void SetPosition(float x, float y);
		void SetWidthHeight(float width, float height);
	}
}
