namespace MovieEditorNS
{
    /// <summary>
    /// Switches for the parts of the movie editor; all on, changeable at run time.
    /// </summary>
    static class MEDebug
    {
        public static bool BrowserOn = true;
        public static bool PlayerOn = true;
        public static bool StorylineOn = true;
        public static bool TimelineOn = true;
        public static bool NavigatorOn = true;
    }
}
