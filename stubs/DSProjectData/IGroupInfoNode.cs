// Stands in for the DSProjectData COM library (the disc-authoring project model): a group of menu elements.
namespace DSProjectData
{
	public interface IGroupInfoNode
	{
		int ID { get; }
		void GetGroupSize(out int size);
		void GetElementIDInGroup(int index, ref int elementId);
		void GetGroupRect(ref tagPOINTF origin, ref tagPOINTF size);
		void SetGroupRect(tagPOINTF origin, tagPOINTF size);
		void GetGroupRotation(ref double rotation);
		void SetGroupRotation(double rotation);
		void SetGroupOriginAspect(double aspect);
	}
}
