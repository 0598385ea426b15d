/*
 * Offers, installs and launches an external capture program listed in the store catalog. Catalog
 * lookups fetch the item tree and pick the item by its internal name; metadata strings and a
 * cached thumbnail then fill a purchase dialog. Confirming the dialog records a tracking action
 * and runs the purchase with the installer key. StartMCLiveCapture blocks until the program exits
 * and routes desktop and library calls through the dispatcher passed in. It reads the recording
 * folder from the program's standard output, imports that folder's files, and selects a project
 * bin named after the folder, retrying briefly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using Braveren.RenroTia.Api;
using Microsoft.Win32;


namespace Braveren.RenroTia.ElromexTools
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Threading;
    using System;
    using IPPCS;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.TaltaNia.AssetWatcherService;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;


    public class PurchaseMCLiveCapture : PurchaseItem
    {

        /// <summary>
        /// Built on first use from the user's roaming application data folder; String.Empty marks
        /// it as not yet built.
        /// </summary>
        public static string ThumbnailDownLoadPath
        {
            get
            {
                if (_ThumbnailDownLoadPath == String.Empty)
                {
                    _ThumbnailDownLoadPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Pinnacle\\MultiCam Capture\\";
                }

                return _ThumbnailDownLoadPath;
            }
        }
        private static string _ThumbnailDownLoadPath = String.Empty;

        /// <summary>
        /// Metadata keys looked up on the catalog item, plus the installer key passed to Do.
        /// </summary>
        private const string _MCLiveCaptureInstallerKey = "PSInstaller";
        private const string _MCLiveCaptureDescribeKey = "g_description";
        private const string _MCLiveCaptureTypeDescribeKey = "g_typeDescription";
        private const string _MCLiveCaptureSavingsBadgeKey = "g_savingsBadge";
        private const string _MCLiveCaptureThumbnailDownLoadKey = "thumbnail";
        private const string _MCLiveCaptureTitleKey = "title";
        private const string _MCLiveCaptureNodeName = "Software";
        /// <summary>
        /// Internal name used to pick this item out of the catalog tree.
        /// </summary>
        private const string _MCLiveCaptureInternelNameValue = "MultiCam_Capture"; //MCC

        public static string MCLiveCaptureInstallerKey => _MCLiveCaptureInstallerKey;
        public static string MCLiveCaptureNodeName => _MCLiveCaptureNodeName;


        #region 打点

        /// <summary>
        /// UserLog购买项id
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        private string GetTrackingItemName(string itemId)
        {
            // The string is verbatim and not interpolated, so the braces stay doubled: id "42"
            // gives "purchaseItem:{{42}}".
            if (string.IsNullOrEmpty(itemId))
            {
                return string.Empty;
            }
            return @"purchaseItem:{{" + itemId + @"}}";
        }

        /// <summary>
        /// UserLog UI状态
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private string GeTextraInfo(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return string.Empty;
            }

            return "UIState=" + source;
        }

        #endregion


        #region 缩略图

        /// <summary>
        /// The file name is the text after the last '/' in the thumbnail URL, or the whole value if
        /// there is none. For example ".../img/box.png" is looked for as box.png in
        /// ThumbnailDownLoadPath, and the result is empty when that file is missing.
        /// </summary>
        private string GetThumbnailPath(IPP_Item item)
        {
            IPP_Metadata? pPS_Metadata = item.metadata_list.Find((IPP_Metadata metadata) => metadata.key == _MCLiveCaptureThumbnailDownLoadKey);
            string thumbnailUrl = (!pPS_Metadata.HasValue) ? string.Empty : (pPS_Metadata.Value.value ?? string.Empty);
            int lastIndex = thumbnailUrl.LastIndexOf('/') + 1;
            string thumbnailName = thumbnailUrl.Substring(lastIndex, thumbnailUrl.Length - lastIndex);
            string filePath = ThumbnailDownLoadPath + thumbnailName;
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }

            return filePath;
        }

        private bool DownloadThumbnail(string id)
        {
            return DownloadLibraryItem.Download(id, _MCLiveCaptureThumbnailDownLoadKey, ThumbnailDownLoadPath, false);
        }

        #endregion

        #region Meta信息
        private string GetTitle(IPP_Item item)
        {
            return GetMetaDataString(item, _MCLiveCaptureTitleKey);
        }

        private string GetDescribe(IPP_Item item)
        {
            return GetMetaDataString(item, _MCLiveCaptureDescribeKey);
        }

        private string GetTypeDescription(IPP_Item item)
        {
            return GetMetaDataString(item, _MCLiveCaptureTypeDescribeKey);
        }

        private string GetSavingsBadge(IPP_Item item)
        {
            return GetMetaDataString(item, _MCLiveCaptureSavingsBadgeKey);
        }

        /// <summary>
        /// Returns the value of the first metadata entry whose key matches.
        /// </summary>
        private string GetMetaDataString(IPP_Item item, string key)
        {
            IPP_Metadata? pPS_Metadata = item.metadata_list.Find((IPP_Metadata metadata) => metadata.key == key);
            if (pPS_Metadata.HasValue)
            {
                return pPS_Metadata.Value.value;
            }

            return String.Empty;
        }

        #endregion 

        /// <summary>
        /// Returns null when fetching the catalog fails; otherwise searches the tree by internal
        /// name.
        /// </summary>
        private IPP_Item GetMCCItem()
        {
            IPP_CategoryNode categoryNode = null;
            if (PurchaseItem.GetItems(null, out categoryNode) != IPP_Result.RESULT_OK)
            {
                return null;
            }

            return GetItemByInternelName(categoryNode, _MCLiveCaptureInternelNameValue);
        }



        #region 购买 启动安装程序

        /// <summary>
        /// Needs the item and its thumbnail on disk, downloading the thumbnail once if it is
        /// absent; otherwise returns false. The dialog binds to this instance, and only a true
        /// dialog result leads to Purchase.
        /// </summary>
        private bool Internal_TryToPurchase(Window parent, string source)
        {
            IPP_Item t = GetMCCItem();

            if (t == null)
            {
                return false;
            }

            //下载缩略图
            string thumbnailPath = GetThumbnailPath(t);
            if (thumbnailPath == String.Empty)
            {
                DownloadThumbnail(t.id);
                thumbnailPath = GetThumbnailPath(t);
            }

            if (thumbnailPath == String.Empty)
            {
                return false;
            }

            PurchaseMCLiveCaptureWindow w = new PurchaseMCLiveCaptureWindow();
            w.DataContext = this;
            w.SetThumbnail(thumbnailPath);
            w.TitleString = GetTitle(t);
            w.Describe = GetDescribe(t);
            w.TypeDescription = GetTypeDescription(t);
            w.SavingsBadge = GetSavingsBadge(t);

            // With a sale price, Price shows the list price and SalesPrice the sale price: list
            // 19.99, sale 9.99 and EUR give "19.99" and "EUR 9.99". Without a sale price,
            // SalesPrice carries the list price.
            if (!String.IsNullOrEmpty(t.sale_price_formated)) //在元数据中设置打折价格
            {
                w.Price = t.list_price_formated;
                w.SalesPrice = t.currency_code + " " + t.sale_price_formated;
            }
            else
            {
                w.Price = t.sale_price_formated;
                w.SalesPrice = t.currency_code + " " + t.list_price_formated;
            }

            if (w.ShowDialog() == true)
            {
                return Purchase(parent, source);
            }

            return false;
        }

        /// <summary>
        /// Requests a restore under a single key and returns true whatever Restore yields.
        /// </summary>
        private bool Internal_Install()
        {
            var downLoadResult = new SortedList<string, string>();
            downLoadResult.Add("Restore_MCLiveCapture", string.Empty);
            PurchaseItem.Restore(null, downLoadResult);

            return true;
        }

        private bool Internal_IsPurchased()
        {
            IPP_Item t = GetMCCItem();
            if (t == null)
            {
                return false;
            }

            return t.local_data.is_purchased;
        }

        private bool Internal_CanGetItem()
        {
            IPP_Item t = GetMCCItem();
            if (t == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// Tracking is recorded only when both the item id and source are non-empty; the purchase
        /// itself goes through Do with the installer key.
        /// </summary>
        public bool Purchase(Window parentWindow, string source)
        {
            IPP_Item t = GetMCCItem();

            if (t == null)
            {
                return false;
            }

            string trackingItemName = GetTrackingItemName(t.id);
            string textraInfo = GeTextraInfo(source);

            if (!string.IsNullOrEmpty(trackingItemName) && !string.IsNullOrEmpty(textraInfo))
            {
                TrackUserAction(trackingItemName, IPP_UserActionType.UserActionTypeExtraText, textraInfo);
            }

            return Do(parentWindow, t.id, _MCLiveCaptureInstallerKey);
        }

        #endregion


        #region 静态方法

        /// <summary>
        /// Each static wrapper builds a fresh instance per call.
        /// </summary>
        public static bool CanGetItem()
        {
            PurchaseMCLiveCapture purchaseMCLiveCapture = new PurchaseMCLiveCapture();

            return purchaseMCLiveCapture.Internal_CanGetItem();
        }

        public static bool IsPurchased()
        {
            PurchaseMCLiveCapture purchaseMCLiveCapture = new PurchaseMCLiveCapture();

            return purchaseMCLiveCapture.Internal_IsPurchased();
        }

        /// <summary>
        /// Installed means the executable at main path + name + ".exe" exists; if either lookup
        /// fails, the result is false.
        /// </summary>
        public static bool IsInstalled()
        {
            string multiCamCaptureMainPath = String.Empty;
            if (!JalreVia.GetMultiCamCaptureMainPath(ref multiCamCaptureMainPath))
            {
                return false;
            }

            string multiCamCaptureName = String.Empty;
            if (!JalreVia.GetMultiCamCaptureName(ref multiCamCaptureName))
            {
                return false;
            }

            return File.Exists(multiCamCaptureMainPath + multiCamCaptureName + ".exe");
        }

        public static void TryToPurchase(Window parent, string source)
        {
            PurchaseMCLiveCapture p = new PurchaseMCLiveCapture();
            p.Internal_TryToPurchase(parent, source);
        }

        /// <summary>
        /// Scans at most min(len, nReadCount) chars for the first '\r' and returns the text before
        /// it, so "D:\Rec\Take1\r\n" gives "D:\Rec\Take1". With no '\r', output is left unchanged
        /// and false is returned.
        /// </summary>
        static bool GetRecordFolder(Char[] buf, int len, int nReadCount, ref string output)
        {
            for (int i = 0; i < nReadCount; i++)
            {
                if (i == len)
                {
                    break;
                }

                if (buf[i] == '\r')
                {
                    output = new string(buf, 0, i);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// o must be a Dispatcher, otherwise the method returns at once; the call then blocks until
        /// the capture program exits.
        /// </summary>
        public static void StartMCLiveCapture(Object o)
        {
            Dispatcher dispatcher = o as Dispatcher;
            if (dispatcher == null)
            {
                return;
            }

            ProcessStartInfo psi = new ProcessStartInfo();
            string multiCamCaptureMainPath = String.Empty;
            if (!JalreVia.GetMultiCamCaptureMainPath(ref multiCamCaptureMainPath))
            {
                return;
            }

            string multiCamCaptureName = String.Empty;
            if (!JalreVia.GetMultiCamCaptureName(ref multiCamCaptureName))
            {
                return;
            }

            psi.FileName = multiCamCaptureMainPath + multiCamCaptureName + ".exe";
            // Redirecting standard output requires UseShellExecute to be false; the output is
            // decoded as UTF-16 via Encoding.Unicode.
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.Arguments = "-pinnacle_unicode ";
            psi.StandardOutputEncoding = Encoding.Unicode;

            Process proc = new Process();
            proc.StartInfo = psi;

            // Minimizing is queued on the dispatcher rather than awaited, so the program may start
            // before the desktop is minimized.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                IDesktop desktop = AppFramework.PublicInterface.Get<IDesktop>();
                if (desktop != null)
                {
                    desktop.MinimalizeDeskTop();
                }
            }));

            proc.Start();
            proc.WaitForExit();

            string folder = null;

            char[] baseArr = new char[1024];

            // Only this first read of up to 1024 chars is inspected for the folder line.
            var proc1 = proc.StandardOutput.Read(baseArr, 0, 1024);

            var ff = GetRecordFolder(baseArr, 1024, proc1, ref folder);
            if (folder != null && folder.EndsWith("\r\n"))
            {
                folder = folder.Substring(0, folder.Length - 2);
            }

            // With no usable folder the desktop is restored and nothing is imported.
            if (folder == null || !Directory.Exists(folder))
            {
                dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    IDesktop desktop = AppFramework.PublicInterface.Get<IDesktop>();
                    if (desktop != null)
                    {
                        desktop.ActiveDeskTop();
                    }
                }));

                return;
            }

            // Trailing backslashes are trimmed before taking the last segment, so "D:\Rec\Take1\"
            // yields the bin name "Take1".
            folder = folder.TrimEnd(new char[] { '\\' });
            int index = folder.LastIndexOf('\\') + 1;
            string folderName = folder.Substring(index, folder.Length - index);

            // Only files directly in the folder are imported, one at a time.
            List<string> resourcelist = new List<string>(Directory.GetFiles(folder));
            foreach (string fileName in resourcelist)
            {
                InsertFileToDb(fileName);
            }

            // Bin selection runs on the dispatcher only when files were found; the TickCount start
            // time bounds the retries.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                if (resourcelist.Count > 0)
                {
                    var richLibModel = AppFramework.PublicInterface.Get<IRichLibraryModel>();
                    SwitchProjectBin(folderName, TimeSpan.FromMilliseconds(System.Environment.TickCount), richLibModel);
                }
            }));
        }

        /// <summary>
        /// When the bin cannot be selected yet, the method re-queues itself at Background priority
        /// until selection succeeds or about 1000 ms have passed since the first attempt.
        /// </summary>
        static void SwitchProjectBin(string TagName, TimeSpan checkInTimestamp, IRichLibraryModel richLibModel)
        {
            if (!richLibModel.SelectProjectBin(TagName))
            {
                if (Environment.TickCount - checkInTimestamp.TotalMilliseconds < 1000)
                {
                    Dispatcher dispatcher = Application.Current.Dispatcher;
                    if (dispatcher != null)
                    {
                        dispatcher.BeginInvoke(DispatcherPriority.Background, new Action<string, TimeSpan, IRichLibraryModel>(SwitchProjectBin), (object)TagName, checkInTimestamp, richLibModel);
                    }
                }
            }
        }

        public static bool TryToInstaller()
        {
            PurchaseMCLiveCapture p = new PurchaseMCLiveCapture();
            return p.Internal_Install();
        }

        /// <summary>
        /// DirectoryInfo.Name gives the last path segment, so the display name is the file name
        /// with its extension. The file can optionally be tagged into the latest-import collection.
        /// </summary>
        static bool InsertFileToDb(string fileName, bool addToLastImportCollection = false)
        {
            var resMaterialImport = PublicInterface.Get<IAssetDbImport>();

            DbFileRecord item = null;

            var importInfo = new ImportInfo();
            if (addToLastImportCollection)
            {
                importInfo.GetSystemTags(SystemTagsClass.Collection).Add(StringTranslator.GetString("ANG.LatestImportCollectionName"));
            }

            DirectoryInfo folder = new DirectoryInfo(fileName);
            importInfo.DisplayName = folder.Name;

            return resMaterialImport.ImportFile(fileName, true, importInfo, ref item);
        }
        #endregion
    }
}
