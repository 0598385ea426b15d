namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Names shared by the title editor's models and views.
    /// </summary>
    public static class TitleEditorConstants
    {
        /// <summary>
        /// The property that reports a new scene aspect ratio (width / height).
        /// </summary>
        public const string SceneAspectRatioProperty = "SceneAspectRatio";
    }
}
