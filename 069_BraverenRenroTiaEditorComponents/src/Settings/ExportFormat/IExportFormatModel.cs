/*
 * Describes the export format model: which kind of export is active (cloud, MyDVD, file or disc),
 * the chosen operator preset and transformer along with the lists to pick from, the S3D and
 * pre-processing types, and an option to take settings from the timeline. It also exposes
 * parameter and editor descriptions, a condition environment, extension mode data and the export
 * model. It raises events when device access changes or settings are queried.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;


using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    public interface IExportFormatModel :
        IModel,
        INotifyPropertyChanged
    {
        event EventHandler DeviceAccessChanged;
        event EventHandler<QuerySettingsEventArgs> QuerySettings;

        bool IsCloudExport { get; set; }
        bool IsMyDVDExport { get; }
        bool IsFileExport { get; }
        bool IsDiscExport { get; }

        IOperatorPreset GetPreset();
        void SetPreset(IOperatorPreset preset);
        /// <summary>
        /// Overload that selects a preset by its numeric id, not by a preset object.
        /// </summary>
        void SetPreset(int presetID);
        IEnumerable<IOperatorPreset> GetPresets();
        void SetTransformer(OperatorId transformer);
        OperatorId GetTransformer();
        IList<IOperatorTypeDescription> GetTransformers();
        VideoFormat ExportVideoFormat { get; }

        bool IsSameAsTimelineChecked { get; set; }
        S3DType GetS3DType();
        void SetS3DType(S3DType type);
        IEnumerable<S3DType> GetS3DTypes();
        PreProcessingType GetPreProcessingType();
        void SetPreProcessingType(PreProcessingType type);
        void ApplySameAsTimelineForSize();
        bool ApplySameAsTimeline(bool isFromEdit);

        IOperatorPropertyDescription GetParameterSetDetails();
        IOperatorPropertyDescription GetParameterMediaDetails();
        IList<IOperatorEditorDescription> GetEditorDescriptions();

        IConditionEnvironment ConditionEnvironment { get; }
        bool IsExtensionMode { get; set; }
        string ExtensionType { get; set; }
        bool IsFromEdit { get; set; }

        IExportModel ExportModel { get; }
    }
}
