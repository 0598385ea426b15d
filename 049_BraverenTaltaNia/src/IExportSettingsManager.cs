using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Selection is layered. A transformer comes from the selected export type and a preset from
    /// the selected transformer, so select them in that order.
    /// </summary>
    public interface IExportSettingsManager : IPublicInterface, IDisposable
    {
        /// <summary>
        /// These flags report whether each level of the selection chain is set. The matching
        /// getters return null when it is not.
        /// </summary>
        bool IsExportTypeSelected { get; }
        bool IsTransformerSelected { get; }
        bool IsPresetSelected { get; }

        /// <summary>
        /// Select the export type from installed export types.
        /// </summary>
        /// <param name="exportTypeId">The type ID to select.</param>
        /// <returns>True if success.</returns>
        bool SelectExportType(Guid exportTypeId);

        /// <summary>
        /// Get the selected export type.
        /// </summary>
        /// <returns>Nullable type of Guid. If no transformer and preset selected then the return here is null.</returns>
        Guid? GetExportType();

        /// <summary>
        /// Select a transformer from the selected export type.
        /// </summary>
        /// <param name="transformer">The Guid of transformer.</param>
        /// <returns>True if success.</returns>
        bool SelectTransformer(Guid transformer);

        /// <summary>
        /// Get the selected export transformer.
        /// </summary>
        /// <returns>The selected export transformer. If no transformer and preset selected then the return here is null.</returns>
        Guid? GetTransformer();

        /// <summary>
        /// Select a preset from the selected transformer.
        /// </summary>
        /// <param name="presetId">The Id of preset.</param>
        /// <returns>True if success.</returns>
        bool SelectPreset(int presetId);

        /// <summary>
        /// Get the selected preset object.
        /// </summary>
        /// <returns>The selected preset object. If no transformer and preset selected then the return here is null.</returns>
        int? GetPreset();
        
        /// <summary>
        /// This takes the operator properties as an XML string and reports success as a bool, like
        /// the other Select methods.
        /// </summary>
        bool SelectOperatorPropertyXml(string operatorPropertyXml);

        string GetOperatorPropertyXml();

        /// <summary>
        /// ReInitialize an existing export task settings.
        /// </summary>
        /// <param name="metadata">The metadata of export task.</param>
        void ReInitialize(string metadata);

        /// <summary>
        /// GetMetadata returns a string of the kind ReInitialize accepts for an existing task.
        /// </summary>
        string GetMetadata();

	}
}
