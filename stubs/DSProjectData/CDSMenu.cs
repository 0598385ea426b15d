// Stands in for the DSProjectData COM library (the disc-authoring project model): the menu coclass interface.
using System;

namespace DSProjectData
{
	public interface CDSMenu : IDSMenu
	{
		int ButtonCount { get; }
		int IsMenuBackgroundLoopPlay { get; set; }
		object GetButton(int index);
		void MoveElementOrder(int from, int to);
		void AddtoGroup(int elementId, int groupId);
		void RemoveGroup(int groupId);
		void GetGroupIDByElementID(int elementId, out object group);
		void GetGroupByGroupID(int groupId, out object group);
		double GetMenuBackgroundAspectRatio();
		int GetMenuBackgroundFadeInOut();
		int IsMenuBackgroundFill();
		IntPtr ExtractBackgroundThumbnail(int width, int height);
	}
}
