/*
 * Declares a registry that issues UInt32 ids for named asset types and lets callers look types up
 * by name or id, read their options and labels, test or list them by category, and match file
 * names.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    public interface IAssetTypeRegistry : IPublicInterface
    {
        UInt32 RegisterAssetType(string assetTypeName, AssetTypeOption option);
        /// <summary>
        /// Variant that also takes a predicate over file names for the new type.
        /// </summary>
        UInt32 RegisterAssetType(string assetTypeName, AssetTypeOption option, Predicate<string> matchFileName);
        UInt32 GetTypeIdByName(string assetTypeName);
        String GetTypeNameById(UInt32 typeId);

        void SetTypeLabel(UInt32 typeId, string label);
        string GetTypeLabelById(UInt32 typeId);

        bool IsFileAsset(UInt32 typeId);
        bool IsFxAsset(UInt32 typeId);
        bool IsProjectAsset(UInt32 typeId);
        bool IsDocumentAsset(UInt32 typeId);

        AssetTypeOption GetAssetTypeOptions(UInt32 typeId);

        IEnumerable<UInt32> AllAssetTypeIds { get; }
        IEnumerable<UInt32> FileAssetTypeIds { get; }
        IEnumerable<UInt32> FxAssetTypeIds { get; }
        IEnumerable<UInt32> ProjectAssetTypeIds { get; }
        IEnumerable<UInt32> DocumentAssetTypeIds { get; }

        UInt32 MatchFileName(string fileName);
    }
}
