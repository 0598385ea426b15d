/*
 * Decides whether to warn the user before a multi-camera project file is used. The file is read as
 * XML to collect the distinct SourcePath values of its source streams. Each path is looked up in
 * the asset database, and a record carrying either multi-camera correction status flag triggers an
 * OK/Cancel message box. ShowDialog reports whether the caller should go on.
 */
using System;
using System.Xml;
using Braveren.AppFramework.WPF;
using System.Windows;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.AppFramework;
using System.Collections.Generic;
using System.IO;

namespace Braveren.RenroTia.ElromexTools
{
    public class CheckMultiCameraCorrectionsDialog
    {
        private string _dontAskAgainId;
        private List<string> _mediaList;

        public CheckMultiCameraCorrectionsDialog()
        {
            _dontAskAgainId = "MultiCameraProjectCorrections";
            _mediaList = new List<string>();
        }

        private void GetProjectMediaInfo(string filePath)
        {
            if (!File.Exists(filePath))
                return;

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(filePath);
            // The media list is cleared only after the file exists and has loaded, and it is
            // rebuilt from each child of SourceStreams.
            XmlNodeList xmlNodeList = xmlDocument.SelectSingleNode("/MultiCamEditing/SourceStreams").ChildNodes;
            _mediaList.Clear();
            foreach (XmlNode parents in xmlNodeList)
            {
                GetMediaClipInfo(parents);
            }
        }

        /// <summary>
        /// Reads one level deeper, so every grandchild of SourceStreams must carry a SourcePath
        /// attribute.
        /// </summary>
        private void GetMediaClipInfo(XmlNode xmlParents)
        {
            foreach (XmlNode xmlnode in xmlParents)
            {
                string item = xmlnode.Attributes["SourcePath"].Value;
                // The linear IndexOf keeps paths unique in first-seen order.
                if (_mediaList.IndexOf(item) == -1)
                    _mediaList.Add(item);
            }
        }

        /// <summary>
        /// Stops at the first media file whose record has either correction flag set. When the
        /// query service is unavailable, or no path matches a record, the result is false.
        /// </summary>
        private bool IsContainCorrecton()
        {
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (assetDbQuery != null)
            {
                Guid mediaGuid;
                foreach (string path in _mediaList)
                {
                    if (assetDbQuery.FindRecord(new DbFileRecordKeyPattern(path), out mediaGuid))
                    {
                        IDbObject mediaObject = assetDbQuery.GetDbObject(mediaGuid);
                        if (mediaObject != null &&
                            mediaObject.Record != null &&
                            (mediaObject.Record.StatusFlags & (DbRecordStatusFlags.MultiCameraAudioCorrected | DbRecordStatusFlags.MultiCameraVideoCorrected)) != DbRecordStatusFlags.None)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The load and the check must run in this order, because the check reads the list the load
        /// fills. When no correction is found, no box is shown and the result stays OK.
        /// </summary>
        public bool ShowDialog(string multiCameraFilePath)
        {
            MessageBoxResult operation = MessageBoxResult.OK;
            GetProjectMediaInfo(multiCameraFilePath);
            if (IsContainCorrecton())
            {
                operation = BraverenMessageBox.Show(_dontAskAgainId,
                                                MessageBoxResult.OK,
                                                Application.Current.MainWindow,
                                                StringTranslator.GetString("ElromexTools.CheckMultiCameraCorrectionsDialog.Message"),
                                                StringTranslator.GetString("ElromexTools.CheckMultiCameraCorrectionsDialog.Caption"),
                                                MessageBoxButton.OKCancel);
            }
            // True means proceed: either no box was shown, or the user chose OK.
            return operation == MessageBoxResult.OK;
        }
    }
}
