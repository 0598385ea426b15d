using System;
using System.IO;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// File extensions, asset type names and document classes of the project files. A project
    /// extension is a kind prefix before the project suffix, as in "Trip.Movie.AXP"; a bundle uses
    /// the bundle suffix instead.
    /// </summary>
    public static class ProjectFileTypes
    {
        public static readonly string ProjectExt = ".AXP";
        public static readonly string ProjectBundleExt = ".AXX";

        public static readonly string ProjectExtPrefix = ".Movie";
        public static readonly string DVDFileExtPrefix = ".Disc";

        public static readonly string ProjectFileTypeExtended = ProjectExtPrefix + ProjectExt;
        public static readonly string ProjectBundleTypeExtended = ProjectExtPrefix + ProjectBundleExt;
        public static readonly string DVDFileTypeExtended = DVDFileExtPrefix + ProjectExt;
        public static readonly string DVDBundleFileTypeExtended = DVDFileExtPrefix + ProjectBundleExt;
        public static readonly string TemplateExt = ".Template" + ProjectExt;
        public static readonly string MontageTemplateExt = ".MontageTemplate" + ProjectExt;
        public static readonly string ProjectStopMotionExt = ".StopMotion" + ProjectExt;
        public static readonly string ProjectMulticamExt = ".MultiCam" + ProjectExt;
        public static readonly string MobileAppProjectExt = ".Mobile" + ProjectExt;

        public static readonly string ProjectBundleAssetName = "MovieProjectBundle";
        public static readonly string ProjectTemplateAssetName = "SaveTemplateProject";
        public static readonly string ProjectMontageTemplateAssetName = "MontageTemplateProject";
        public static readonly string ProjectStopMotionAssetName = "StopMotionProject";
        public static readonly string ProjectMulticamAssetName = "MultiCameraProject";

        /// <summary>
        /// Document classes that the document manager reports for a project file.
        /// </summary>
        public static readonly string SequenceProjectFileType = "SequenceProject";
        public static readonly string DVDProjectFileType = "DVDProject";

        /// <summary>
        /// The longest known project extension first, so "x.Movie.AXP" is not taken for ".AXP".
        /// </summary>
        private static readonly string[] _projectExtensions = new string[] {
            MontageTemplateExt, ProjectStopMotionExt, ProjectFileTypeExtended, ProjectBundleTypeExtended,
            ProjectMulticamExt, DVDBundleFileTypeExtended, DVDFileTypeExtended, MobileAppProjectExt,
            TemplateExt, ProjectExt, ProjectBundleExt };

        /// <summary>
        /// True when the file name ends with a project or project bundle extension, in any case.
        /// </summary>
        public static bool IsProjectFileType(string fileName)
        {
            return GetProjectExtension(fileName).Length > 0;
        }

        /// <summary>
        /// The project extension that the file name ends with, as written in the name, or an empty
        /// string when it has none.
        /// </summary>
        public static string GetProjectExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            foreach (string ext in _projectExtensions)
            {
                if (fileName.Length > ext.Length && fileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    return fileName.Substring(fileName.Length - ext.Length);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The file name without its folder and without its whole project extension.
        /// </summary>
        public static string GetFileNameWithoutProjectExtension(string filePath)
        {
            string name = Path.GetFileName(filePath);
            string ext = GetProjectExtension(name);
            return ext.Length > 0 ? name.Substring(0, name.Length - ext.Length) : Path.GetFileNameWithoutExtension(name);
        }
    }
}
