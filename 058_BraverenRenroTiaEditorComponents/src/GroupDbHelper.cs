using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// A helper for database queries that relate the asset grouping.
    /// </summary>
    public static class GroupDbHelper
    {
        /// <summary>
        /// Both services are fetched once, when the class is first used, so they must be registered
        /// with the framework before any member of this class is touched.
        /// </summary>
        private static IAssetDbQuery _dbQuery;
        private static IAssetTypeRegistry _assetTypeRegistry;

        static GroupDbHelper()
        {
            _dbQuery = Braveren.AppFramework.PublicInterface.Get<IAssetDbQuery>();
            _assetTypeRegistry = Braveren.AppFramework.PublicInterface.Get<IAssetTypeRegistry>();
        }

        /// <summary>
        /// Test if a given record is contained in the filter.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters", Justification = "DbRecord is just a container.")]
        public static bool IsRecordMatchingFilter(DbRecord record, CustomFilterDescription filter)
        {
            // Test assettype
            if (!filter.AssetTypes.Contains(record.AssetType))
            {
                // Matching needs all three tests to pass. Any single failure rejects the record.
                return false;
            }
            // Test status filter
            if ((filter.RecordFlags & record.StatusFlags) != filter.RecordFlags)
            {
                // Every flag in RecordFlags must be set on the record. With no required flags this
                // test always passes.
                return false;
            }
            // Test excluded status flags
            if ((filter.ExcludedRecordFlags & record.StatusFlags) != 0)
            {
                // Any single excluded flag set on the record rejects it, even when all required
                // flags are present.
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method provides an asset type and database flags test against an asset record in XML format in string form.
        /// Refer to AssetDB data dictionary for <c>&lt;SELECT&gt;</c> semantics.
        /// </summary>
        public static string BuildAssetTypeSetQuery(CustomFilterDescription filter)
        {
            StringBuilder Condition = new StringBuilder();
            // With exactly one asset type the lone SELECT sits directly in the AND. With several,
            // they are wrapped in an OR so that one match is enough. With no asset types nothing
            // is added here at all.
            Condition.Append("<AND>");
            // If there's more than one asset type, we need an OR query for the assetType
            if (filter.AssetTypes.Count > 1)
            {
                Condition.Append("<OR>");
            }
            // Test assettype
            foreach (uint AssetType in filter.AssetTypes)
            {
                Condition.Append("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">");
                Condition.Append(AssetType);
                Condition.Append("</SELECT>");
            }
            // If there's more than one asset type, we need an OR query for the assetType
            if (filter.AssetTypes.Count > 1)
            {
                Condition.Append("</OR>");
            }
            // DX_OFFLINE is always added to the exclusions, so this query never returns offline
            // records, even when the filter itself excludes nothing. This differs from
            // IsRecordMatchingFilter, which only checks the filter's own exclusions.
            DbRecordStatusFlags excludedRecordStatusFlags = filter.ExcludedRecordFlags | DbRecordStatusFlags.DX_OFFLINE;
			// Because DX_OFFLINE is always ORed in, this branch is always taken. The inner AND
			// opened here is closed only inside the matching check below, so the two conditions
			// must stay equivalent.
			if (excludedRecordStatusFlags != DbRecordStatusFlags.NONE)
            {
				Condition.Append("<AND>");
			}
			
            // Test database flags
            Condition.Append("<SELECT FIELD=\"Status\" CONDITION=\"TST\">");
            // Flags are written as lowercase hex with no prefix. For example, a value of 26 is
            // written as "1a".
            Condition.Append(filter.RecordFlags.ToString("x"));
            Condition.Append("</SELECT>");
            // Test excluded database flags
			if (excludedRecordStatusFlags != DbRecordStatusFlags.NONE)
			{
				Condition.Append("<SELECT FIELD=\"Status\" CONDITION=\"TNT\">");
				Condition.Append(excludedRecordStatusFlags.ToString("x"));
				Condition.Append("</SELECT>");
				Condition.Append("</AND>");
			}
            // This closes the outer AND opened at the start, which holds the asset-type part and
            // the status part.
            Condition.Append("</AND>");
            return Condition.ToString();
        }

        /// <summary>
        /// This method queries the items contained in the given filter. 
        /// The result set will be ordered by the grouping key.
        /// </summary>
        public static List<uint> QueryAssetsGrouped(CustomFilterDescription filter,
                                                    BrowserSortKey groupKey)
        {
            string nameQuery = BuildAssetTypeSetQuery(filter);
            DbRecordSortKey primaryKey = MediaBrowserBackEnd.ToDbSortKey(groupKey);
            // Sorting by the group key keeps the members of each group next to each other. A value
            // of -1 is passed as the final argument, and there is no secondary sort key.
            return _dbQuery.Query(nameQuery, primaryKey,
                                             DbRecordSortOrder.Ascending,
                                             DbRecordSortKey.None,
                                             DbRecordSortOrder.Ascending,
                                             -1);
        }

        /// <summary>
        /// This method builds a query based on the grouping information in the node.
        /// The query will return all items contained in the given node.
        /// </summary>
        public static string BuildGroupTreeQuery(GroupTreeNode groupNode,
                                                 CustomFilterDescription filter,
                                                 BrowserSortKey groupKey)
        {
            string query = BuildAssetTypeSetQuery(filter);
            // The asset-type and status test and the group range are ANDed together. For keys
            // other than Folder the range part is empty, so the query matches the whole filter
            // rather than just the node.
            query = "<AND>" + query + BuildGroupValRangeQuery(groupNode, groupKey) + "</AND>";
            return query;
        }

        private static string BuildGroupValRangeQuery(GroupTreeNode groupNode, BrowserSortKey groupKey)
        {
            string query = "";
            if (groupKey == BrowserSortKey.Folder)
            {
                // For Folder, the node's range is expected to be a GroupStringValueRange. Any
                // other type gives null here, which BuildFolderQuery then dereferences.
                query = BuildFolderQuery(groupNode.ValueRange as GroupStringValueRange);
            }
            return query;
        }

		private static string BuildFolderQuery(GroupStringValueRange range)
		{
			// RangeStart is inserted as is, with no escaping, so a path containing XML markup
			// characters ends up inside the query text.
			return "<SELECT FIELD=\"File.Path\" CONDITION=\"PEQ\">" + range.RangeStart + "</SELECT>";
		}

        public static void InitFilterFromDescription(IMediaLibraryModel libModel,
                                                     CustomFilterDescription filter)
        {
            // This clears the existing group filters first, so patterns left over from an earlier
            // grouping do not stay active.
            libModel.CurrentViewFilter.ClearGroupFilters(true);
            // Initialize without these filters, because the filter will contain this when grouping
            libModel.CurrentViewFilter.SetNamedPatternEnabled("folder:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("ext:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("effectgroup:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("collections:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("systemcollections:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("projectbins:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("videocodec:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("album:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("artist:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("genre:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("datetaken:", true);
            libModel.CurrentViewFilter.SetNamedPatternEnabled("filegroup:", true);
            // The view filter takes the asset types and status flags straight from the
            // description. DX_OFFLINE is not added here, unlike in BuildAssetTypeSetQuery.
            libModel.CurrentViewFilter.MediaTypeMask = filter.AssetTypes;
            libModel.CurrentViewFilter.RequiredStatusFlags = filter.RecordFlags;
            libModel.CurrentViewFilter.ExcludedStatusFlags = filter.ExcludedRecordFlags;
            libModel.CurrentViewFilter.AssetTypeRequiredStatusFlags = filter.AssetTypeRequiredStatusFlags;
            libModel.CurrentViewFilter.AssetTypeExcludedStatusFlags = filter.AssetTypeExcludedStatusFlags;
        }

    }
}
