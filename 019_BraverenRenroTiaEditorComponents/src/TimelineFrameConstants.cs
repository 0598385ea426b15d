namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Property names a preview player reports its frame changes under.
    /// </summary>
    public static class TimelineFrameConstants
    {
        /// <summary>
        /// The playhead moved.
        /// </summary>
        public const string Position = "Position";
    }
}
