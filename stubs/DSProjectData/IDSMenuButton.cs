// Stands in for the DSProjectData COM library (the disc-authoring project model): a button on a menu, made of overlays and a bound text.
namespace DSProjectData
{
	public interface IDSMenuButton : IDSMenuElement
	{
		new void GetPosition(ref float x, ref float y);
		int ButtonOverlayCount { get; }
		object GetButtonOverlay(int index);
		object GetButtonBindText();
		void GetWidthHeight(out float width, out float height);
		void Move(float dx, float dy);
	}
}
