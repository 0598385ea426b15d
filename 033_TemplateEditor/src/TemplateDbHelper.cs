/*
 * Imports a bundled placeholder image into the asset database and returns the new record id, or
 * UInt32.MaxValue when the import service is missing or the first import fails.
 */
using System;
using System.Text;
using System.IO;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.AssetDb;
using System.Data;
using System.Reflection;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace TemplateEditor
{
    public class TemplateDbHelper
    {
        public static uint AddPlaceHolderImgRecoder()
        {
            IAssetDbImport import = PublicInterface.Get<IAssetDbImport>();
            DbFileRecord importedFile = null;
            if (import != null)
            {
                string exePath = Assembly.GetExecutingAssembly().CodeBase;
                UriBuilder uri = new UriBuilder(exePath);
                // CodeBase is a file URI; taking its path and unescaping it turns, for example,
                // %20 back into a space, giving a local path whose directory holds the resource
                // folder.
                string path = Uri.UnescapeDataString(uri.Path);
                string filePath = Path.GetDirectoryName(path);
                string strPath = Path.Combine(filePath, "resource\\PlaceHolder.jpg");

                ImportInfo importInfo = new ImportInfo();
                string name = Path.GetFileNameWithoutExtension(strPath);
                importInfo.DisplayName = StringTranslator.GetString("Template.Placeholder.DisplayName");
                if (!import.ImportFile(strPath, true, importInfo, ref importedFile))
                {
                    return UInt32.MaxValue;
                }

                // The returned record is flagged Temporary and passed back to ImportFile, this
                // time without import info.
                importedFile.StatusFlags |= DbRecordStatusFlags.Temporary;
                import.ImportFile(strPath, true, null, ref importedFile);
                return importedFile.Id;
            }
            return UInt32.MaxValue;
        }
    }
}
