namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Names of the asset types and file extensions of the title editor.
    /// </summary>
    public static class TitleEditorAssetTypes
    {
        /// <summary>
        /// Name of the title asset type (a title clip in a project)
        /// </summary>
        public static readonly string Title = "Title";

        /// <summary>
        /// Name of the title look asset type
        /// </summary>
        public static readonly string TitleLook = "TitleLook";

        /// <summary>
        /// Name of the title motion asset type
        /// </summary>
        public static readonly string TitleMotion = "TitleMotion";

        /// <summary>
        /// Name of the title project asset type, a file ending with TitleFileType
        /// </summary>
        public static readonly string TitleProject = "TitleProject";

        /// <summary>
        /// Name of the title project bundle asset type, a file ending with TitleProjectType
        /// </summary>
        public static readonly string TitleProjectBundle = "TitleProjectBundle";

        /// <summary>
        /// Name of the menu project asset type, a file ending with MenuFileType
        /// </summary>
        public static readonly string MenuProject = "MenuProject";

        /// <summary>
        /// Extension of a title project file
        /// </summary>
        public static readonly string TitleFileType = ".Title" + ProjectFileTypes.ProjectExt;

        /// <summary>
        /// Extension of a title project bundle
        /// </summary>
        public static readonly string TitleProjectType = ".Title" + ProjectFileTypes.ProjectBundleExt;

        /// <summary>
        /// Extension of a menu project file
        /// </summary>
        public static readonly string MenuFileType = ".Menu" + ProjectFileTypes.ProjectExt;
    }
}
