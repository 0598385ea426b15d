// Stands in for the DSProjectData COM library (the disc-authoring project model): a point in menu model units.
namespace DSProjectData
{
	public struct FloatPoint
	{
		public float x;
		public float y;
	}
}
