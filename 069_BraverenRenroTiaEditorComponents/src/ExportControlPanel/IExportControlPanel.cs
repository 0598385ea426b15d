/*
 * Declares the settings behind the export control panel: target folders for video, audio and MyDVD
 * output, target and temporary file paths, automatic naming, and four trigger flags.
 */
using System;
using System.ComponentModel;


using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Export.ExportControlPanel
{
    /// <summary>
    /// Two kinds of result, a single file or a folder, stored in LastExportResult.
    /// </summary>
    [Serializable]
    public enum ExportResult
    {
        File,
        Folder
    }

    public interface IExportControlPanelModel :
        IModel,
        INotifyPropertyChanged
    {
        ExportResult LastExportResult { get; set; }

        string TargetVideoFolderPath { get; set; }
        string TargetAudioFolderPath { get; set; }
        string TargetFilePath { get; set; }
        string TempFilePath { get; set; }

        bool EnableAutonaming { get; set; }

        bool TriggerAddToDatabase { get; set; }
        bool TriggerOpenResultFolder { get; set; }
        bool TriggerPCShutdown { get; set; }
        bool TriggerAcousticNotification { get; set; }

        string TargetMyDVDFolderPath { get; set; }
    }
}
