// Stands in for the MyDVD utility library's events: the window messages its project proxy posts to the main window when a job ends.
namespace MyDVDUtility
{
	public enum MyDVDUtilityEvents : uint
	{
		evtApplyThemeCompleted = 0x8001,
		evtApplyThemeOnMenuCompleted = 0x8002,
		evtNewProjectFromDataObjIUnknown = 0x8003,
		evtNewProjectCompletedFromFileIUnknown = 0x8004,
		evtSyncTreeReloadNowPlz = 0x8005,
		evtSaveProjectCompleted = 0x8006,
		evtMakeAChapterMenuDone = 0x8007,
	}
}
