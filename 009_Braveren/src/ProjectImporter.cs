/*
 * Imports a project file: the native converter turns it into a project at savePath and names a
 * media folder. ImportTitles then moves the .dtl files from that folder's "ImportedStills*"
 * subfolders into an "ImportedStudioTitles" folder under the user's document path. Settings are
 * fetched once, in the constructor, and are used to expand that path.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.IO;

public class ProjectImporter : IProjectImporter
{
    public string Description { get { return "Project Importer"; } }

    private ISettings _settings;
    public ProjectImporter()
    {
        _settings = PublicInterface.Get<ISettings>();
    }

    /// <summary>
    /// Converts the project at filePath into savePath, then moves the titles of its converted media
    /// into the user's title folder; false when the file is missing or the conversion fails.
    /// </summary>
    public virtual bool Import(string filePath, string savePath)
    {
        if (!File.Exists(filePath))
            return false;

        string xmlMediaFolderPath;
        if (!NativeProjectImport.ConvertStx(filePath, savePath, out xmlMediaFolderPath))
            return false;

        // Titles are moved only when the converter names a media folder that exists; the import
        // still counts as a success either way.
        if (xmlMediaFolderPath != null && Directory.Exists(xmlMediaFolderPath))
            ImportTitles(xmlMediaFolderPath);
        return true;
    }
    private void ImportTitles(string xmlMediaFolderPath)
    {
        // No separator is added between the expanded path and the folder name, so the path must
        // end with one. For example, "D\" gives "D\ImportedStudioTitles".
        string sTargetDir = string.Format("{0}ImportedStudioTitles",
                                           Path.GetFullPath(_settings.ExpandSymbolicPath("?{UserCompanyDoc}")));

        string[] sDirs = Directory.GetDirectories(xmlMediaFolderPath, "ImportedStills*");
        if (sDirs != null && sDirs.Length > 0)
        {
            for (int i = 0; i < sDirs.Length; i++)
            {
                // Only .dtl files directly inside each matching subfolder are moved; deeper
                // folders are not searched.
                string[] sImgs = Directory.GetFiles(sDirs[i], "*.dtl");
                if (sImgs != null && sImgs.Length > 0)
                {
                    for (int j = 0; j < sImgs.Length; j++)
                    {
                        string sImg = sImgs[j];
                        string sTarget = string.Format("{0}\\{1}", sTargetDir, Path.GetFileName(sImg));
                        if (!Directory.Exists(sTargetDir))
                            Directory.CreateDirectory(sTargetDir);

                        // An existing file of the same name is deleted first, because File.Move
                        // fails when the target exists. A newer import therefore replaces older
                        // titles.
                        if (File.Exists(sTarget))
                            File.Delete(sTarget);

                        File.Move(sImg, sTarget);
                    }
                }
            }
        }
    }
}
