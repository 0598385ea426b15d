namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Contains all the constants that will be used to dispatch the text information from the Movie Editor
    /// </summary>
    public static class RD
    {
        // User accessible dispatch levels
        public static uint		User						=	805;

	    /// <summary>
	    /// The fields are static but not readonly, so they can be reassigned at runtime. User is
	    /// the user-accessible level; the values below are categories starting at 0.
	    /// </summary>
	    public static uint		Error						=	0;
	    public static uint		EditAction					=	1;
	    public static uint		GenericPanels				=	2;
	    public static uint		Controls					=	3;
	    public static uint		Refresh						=	4;
	    public static uint		BasicTimelineControl        =   5;
	    public static uint		Timer						=	6;
	    public static uint		MouseMove					=	7;
	    public static uint		MovieeditorPerformance		=	8;
	    public static uint		ThumbnailRefresh			=	9;
	    public static uint		MouseStats					=	10;
    }

    /// <summary>
    /// Storyline levels follow the same pattern: one user level, then categories from 1.
    /// </summary>
    public static class DL
    {
        public static uint StorylineUser           = 806;

        public static uint StorylineModel          = 1;

        public static uint StorylineNavigation     = 2;

        public static uint StorylinePanelLayout    = 3;

        public static uint StorylineDZDetection    = 4;
    }
}
