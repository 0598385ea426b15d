using System.ComponentModel;
using System.Collections.ObjectModel;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api.Export;

using Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Model for exporting to a disc drive. Sizes are given in bytes and play times in seconds.
    /// </summary>
    public interface IExportDVDModel :
        IModel,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Quering and setting the DVD target size type.
        /// </summary>
        ExportParameterValue SelectedTargetSizeType { get; set; }
        /// <summary>
        /// Getting the selectable DVD target size types.
        /// </summary>
        ObservableCollection<ExportParameterValue> TargetSizeTypes { get; }
        /// <summary>
        /// Quering if the estimated media size is less than 
        /// the available free space on the selected dvd drive.
        /// </summary>
        bool IsEnoughSpace { get; }
        /// <summary>
        /// Quering the available free space of the selected dvd drive in bytes.
        /// </summary>
        ulong FreeSpace { get; }
        /// <summary>
        /// Quering the used space of the selected dvd drive in bytes.
        /// </summary>
        ulong UsedSpace { get; }
        /// <summary>
        /// Quering the available play time of the selected dvd drive in seconds.
        /// </summary>
        uint FreePlayTime { get; }
        /// <summary>
        /// Quering the used play time of the selected dvd drive in seconds.
        /// </summary>
        uint UsedPlayTime { get; }
        /// <summary>
        /// Quering the estimated media size for the timeline in bytes.
        /// </summary>
        ulong MediaSize { get; }
        /// <summary>
        /// Quering the estimated media play time for the timeline in seconds.
        /// </summary>
        uint MediaPlayTime { get; }
        /// <summary>
        /// Quering the video quality.
        /// </summary>
        uint VideoQuality { get; }
        
        /// <summary>
        /// Gets the preset format model.
        /// </summary>
        IPresetFormatModel PresetFormatModel { get; }

        /// <summary>
        /// Gets a list of deviceWriters supporting all ExportTypes.
        /// </summary>
        ObservableCollection<IExportDeviceWriter> ExportDeviceWriters { get; }
        /// <summary>
        /// Gets the currently selected deviceWriter.
        /// </summary>
        IExportDeviceWriter SelectedExportDeviceWriter { get; }
        /// <summary>
        /// Gets a description of the currently selected deviceWriter.
        /// </summary>
        string SelectedDeviceWriterDescription { get; }

        /// <summary>
        /// Gets a default discname.
        /// </summary>
        string DefaultDiscName { get; }
        /// <summary>
        /// Gets the currently selected discname.
        /// </summary>
        string DiscName { get; }
        /// <summary>
        /// Sets the given discname.
        /// </summary>
        void SelectDiscname(string discName);
        /// <summary>
        /// Sets the given deviceWriter.
        /// </summary>
        void SelectDeviceWriter(IExportDeviceWriter deviceWriter);
        /// <summary>
        /// Sets the selected TargetSizeType.
        /// </summary>
        void SelectTargetSizeType(ExportParameterValue targetSizeType);
    }
}
