/*
 * Lets the user pick where an export goes (file, disc, web, device or MyDVD) and reports facts
 * about the export around it. The chosen target is stored in the transformer service fetched
 * through PublicInterface, not in this model. Each change is also passed to the export settings
 * manager when one is registered. Questions about the video format and project type are answered
 * by the nearest parent export model, so they all return false when this model has no such parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector
{
    /// <summary>
    /// Model of the export type selection: the chosen target is the transform service's target type,
    /// which the export editor clears when it comes back, and is kept in the export settings manager.
    /// </summary>
    public class ExportTypeSelectorModel : Model, IExportTypeSelectorModel
    {
        public string Description
        {
            get { return "Export type selector model"; }
        }

        public Guid TargetType
        {
            get { return PublicInterface.Get<ITransformerService>().TargetType; }
            set
            {
                // Assigning the current target again does nothing: nothing is written to the
                // service or the settings manager, and no change notification is raised.
                if (TargetType == value)
                    return;
                PublicInterface.Get<ITransformerService>().TargetType = value;
                IExportSettingsManager settingsManager = PublicInterface.Get<IExportSettingsManager>();
                // The settings manager is optional; without one, the choice reaches only the
                // transformer service.
                if (settingsManager != null)
                    settingsManager.SelectExportType(value);
                OnPropertyChanged("TargetType");
            }
        }

        /// <summary>
        /// A spherical (equirectangular) video is twice as wide as it is high.
        /// </summary>
        public bool Is360Video
        {
            get
            {
                IExportModel exportModel = ExportModel;
                if (exportModel == null)
                    return false;
                VideoFormat videoFormat = exportModel.ExportVideoFormat;
                // Both sizes must be known and the height must be non-zero, so an unset 0×0 format
                // is not taken as 360. Example: 3840×1920 gives true, 1920×1080 gives false.
                return videoFormat.PixelX.HasValue && videoFormat.PixelY.HasValue
                    && videoFormat.PixelY.Value != 0 && videoFormat.PixelX.Value == 2 * videoFormat.PixelY.Value;
            }
        }

        public Guid? GetExportType()
        {
            IExportSettingsManager settingsManager = PublicInterface.Get<IExportSettingsManager>();
            // Returns null when no settings manager is registered, which is not the same as a
            // manager that has no stored type.
            return settingsManager == null ? (Guid?)null : settingsManager.GetExportType();
        }

        /// <summary>
        /// File first: it is the default target.
        /// </summary>
        public IEnumerable<ExportType> GetSupportedExportTypes()
        {
            // Because this is an iterator, the list and its localized names are built again on
            // every enumeration.
            yield return NewExportType("FILE", ExporterDefines.FileTargetGuid);
            yield return NewExportType("DISC", ExporterDefines.DvdTargetGuid);
            yield return NewExportType("WEB", ExporterDefines.WebTargetGuid);
            yield return NewExportType("DEVICE", ExporterDefines.DeviceTargetGuid);
            yield return NewExportType("MYDVD", ExporterDefines.MyDvdTargetGuid);
        }

        private static ExportType NewExportType(string key, Guid targetGuid)
        {
            // The name is looked up under the selector's resource prefix followed by the key, so
            // FILE reads the entry ending in "/FILE".
            return new ExportType(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector/" + key), targetGuid);
        }

        public bool IsExportMyDVDFile()
        {
            IExportModel exportModel = ExportModel;
            return exportModel != null && exportModel.IsExportMyDVD;
        }

        public bool IsExportDiscFile()
        {
            IExportModel exportModel = ExportModel;
            return exportModel != null && exportModel.IsDVDProject;
        }

        private IExportModel ExportModel
        {
            // Walks up to the nearest parent model that implements IExportModel; null when there
            // is none.
            get { return FindParentModel(typeof(IExportModel)) as IExportModel; }
        }
    }
}
