// Stands in for the DSProjectData COM library (the disc-authoring project model): a group: its member element ids, rectangle and rotation.
using System.Collections.Generic;

namespace DSProjectData
{
	/// <summary>
	/// Keeps a group's member element ids, rectangle, rotation and origin aspect in memory;
	/// CopyState copies it with its own member list.
	/// </summary>
	public class GroupInfoNode : IGroupInfoNode
	{
		private tagPOINTF _origin;
		private tagPOINTF _size;
		private double _rotation;

		public GroupInfoNode(int id)
		{
			ID = id;
			Members = new List<int>();
		}

		public int ID { get; private set; }

		public List<int> Members { get; private set; }

		public double OriginAspect { get; private set; }

		public void GetGroupSize(out int size)
		{
			size = Members.Count;
		}

		public void GetElementIDInGroup(int index, ref int elementId)
		{
			elementId = Members[index];
		}

		public void GetGroupRect(ref tagPOINTF origin, ref tagPOINTF size)
		{
			origin = _origin;
			size = _size;
		}

		public void SetGroupRect(tagPOINTF origin, tagPOINTF size)
		{
			_origin = origin;
			_size = size;
		}

		public void GetGroupRotation(ref double rotation)
		{
			rotation = _rotation;
		}

		public void SetGroupRotation(double rotation)
		{
			_rotation = rotation;
		}

		public void SetGroupOriginAspect(double aspect)
		{
			OriginAspect = aspect;
		}

		internal GroupInfoNode CopyState()
		{
			GroupInfoNode copy = (GroupInfoNode)MemberwiseClone();
			copy.Members = new List<int>(Members);
			return copy;
		}
	}
}
