using IPPCS;

namespace Braveren.RenroTia.ElromexTools
{
    public static class DownloadLibraryItem
    {
        /// <summary>
        /// Download item to the specified path,if not specify the path will download the item to default path
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <param name="downloadKey">Keyword to specify the file path, like "URL_Full" to download music</param>
        /// <param name="downloadPath">Download folder, if not defined, the default install path is used.</param>
        /// <param name="async">Async download</param>
        /// <returns>True if download successfully</returns>
        public static bool Download(string item_id, string downloadKey, string downloadPath, bool async)
        {
            // A null path is passed through as is, so the client picks its default location.
            if (item_id == null || downloadKey == null) return false;
            return IPPAdapter.Install(item_id, downloadKey, downloadPath, null, async, null) == IPP_Result.IPP_RESULT_SUCCESS;
        }

    }
}
