using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// A library filter: the asset types and record flags it shows, and how it is shown.
    /// </summary>
    public class CustomFilterDescription
    {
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

        public CustomFilterUiHints UiHints { get; private set; }

        /// <summary>
        /// Optional status that decides whether the filter can be shown at present.
        /// </summary>
        public CustomFilterDescriptionStatusBase CFDSB { get; set; }
    }
}
