// Stands in for the DSProjectData COM library (the disc-authoring project model): a point or size pair of a group.
namespace DSProjectData
{
	public struct tagPOINTF
	{
		public float x;
		public float y;
	}
}
