using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// A library filter: the asset types and record flags it shows, and how it is shown.
    /// </summary>
    public class CustomFilterDescription
    {
        /// <summary>
        /// A filter that is never shown as a filter of its own: no UI hints.
        /// </summary>
        public CustomFilterDescription(AssetTypeSet assetTypes)
            : this(assetTypes, (CustomFilterUiHints)null)
        {
        }

        public CustomFilterDescription(AssetTypeSet assetTypes, DbRecordStatusFlags recordFlags)
            : this(assetTypes, recordFlags, null)
        {
        }

        public CustomFilterDescription(AssetTypeSet assetTypes, CustomFilterUiHints uiHints)
        {
            AssetTypes = assetTypes;
            UiHints = uiHints;
        }

        public CustomFilterDescription(AssetTypeSet assetTypes, DbRecordStatusFlags recordFlags, CustomFilterUiHints uiHints)
            : this(assetTypes, uiHints)
        {
            RecordFlags = recordFlags;
        }

        public AssetTypeSet AssetTypes { get; private set; }

        /// <summary>
        /// Every one of these flags must be set on a record that the filter shows.
        /// </summary>
        public DbRecordStatusFlags RecordFlags { get; private set; }

        /// <summary>
        /// None of these flags may be set on a record that the filter shows.
        /// </summary>
        public DbRecordStatusFlags ExcludedRecordFlags { get; set; }

        /// <summary>
        /// Per asset type, the flags that must be set on (or that must not be set on) a record of
        /// that type; null: none, as in IAssetFilter.
        /// </summary>
        public Dictionary<uint, DbRecordStatusFlags> AssetTypeRequiredStatusFlags { get; set; }

        public Dictionary<uint, DbRecordStatusFlags> AssetTypeExcludedStatusFlags { get; set; }

        public CustomFilterUiHints UiHints { get; private set; }

        /// <summary>
        /// Optional status that decides whether the filter can be shown at present.
        /// </summary>
        public CustomFilterDescriptionStatusBase CFDSB { get; set; }
    }
}
