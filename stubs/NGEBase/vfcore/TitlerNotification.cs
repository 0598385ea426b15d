// Stand-in for the native titler's notification record: one change of a title (its kind, up to three objects and a parameter's name).
namespace vfcore
{
	public struct TitlerNotification
	{
		public eNotificationType Type;
		public int ObjectId1;
		public int ObjectId2;
		public int ObjectId3;
		public string Parameter;
	}
}
