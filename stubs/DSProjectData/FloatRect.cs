// Stands in for the DSProjectData COM library (the disc-authoring project model): an element's extent in menu model units.
namespace DSProjectData
{
	public struct FloatRect
	{
		public float fLeft;
		public float fTop;
		public float fRight;
		public float fBottom;
	}
}
