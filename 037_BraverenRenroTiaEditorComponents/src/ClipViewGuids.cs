/*
 * String ids for the views that host clips, in the form taken by the viewId parameters of the clip
 * control factory. Despite the class name, the values are readable names, not GUID strings.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public static class ClipViewGuids
    {
        public const string TIMELINEVIEW = "TimelineView";
        public const string TIMELINESIMULATIONVIEW = "TimelineSimulationView";
        public const string STORYLINEVIEW = "StorylineView";
        public const string NAVIGATORVIEW = "NavigatorView";
        public const string KEYFRAMESVIEW = "KeyframesView";
        public const string TIMELINECLIPMASKTRACKVIEW = "TimelineClipMaskTrackView";
    }
}
