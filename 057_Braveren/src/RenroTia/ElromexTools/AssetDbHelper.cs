/*
 * Builds query expressions for the asset database and runs some of them to answer questions about
 * effects and file records. Expressions are XML-like strings of SELECT elements, each naming a
 * FIELD and a CONDITION. Several SELECTs are combined in AND or OR elements, and free text is
 * wrapped by XmlEscape. The query and type-registry services are fetched once, when the class is
 * first used, and are shared by every method. Results come back as record ids, which are resolved
 * through GetDbObject to read DbFxRecord or DbFileRecord fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using ProjectFileTypes = Braveren.RenroTia.Api.ProjectFileTypes;
using IMovieEditorModelFactory = Braveren.RenroTia.Api.IMovieEditorModelFactory;
using System.IO;
using Braveren.AppFramework.WPF;
using System.Windows;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.ElromexTools
{
    public static class AssetDbHelper
    {
        private static IAssetDbQuery _dbQuery;
        private static IAssetTypeRegistry _assetTypeRegistry;
        /// <summary>
        /// Runs once before the first member access, so both services are fixed for the life of the
        /// process.
        /// </summary>
        static AssetDbHelper()
        {
            _dbQuery = PublicInterface.Get<IAssetDbQuery>();
            _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
        }
        public static uint GetTypeId(string assetTypeName)
        {
            return AssetDbHelper._assetTypeRegistry.GetTypeIdByName(assetTypeName);
        }
        public static string BuildOfflineRecordQuery()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<SELECT FIELD=\"Status\" CONDITION=\"TST\">");
            stringBuilder.Append(DbRecordStatusFlags.Offline.ToString("x"));
            stringBuilder.Append("</SELECT>");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Wraps text in a CDATA section and splits any "]]&gt;" inside it so the section cannot
        /// end early. For example, "a]]&gt;b" becomes
        /// "&lt;![CDATA[a]]]]&gt;&lt;![CDATA[&gt;b]]&gt;". Null is treated as an empty string.
        /// </summary>
        public static string XmlEscape(string text)
        {
            return "<![CDATA[" + (text ?? string.Empty).Replace("]]>", "]]]]><![CDATA[>") + "]]>";
        }
        public static string BuildUserFileRecordQuery()
        {
            StringBuilder stringBuilder = new StringBuilder();
            uint typeCount = 0u;
            string text;
            foreach (uint current in AssetDbHelper._assetTypeRegistry.FileAssetTypeIds)
            {
                stringBuilder.Append("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">");
                stringBuilder.Append(current);
                stringBuilder.Append("</SELECT>");
                typeCount += 1u;
            }
            // An OR wrapper is added only for two or more SELECTs. With a single type, the bare
            // SELECT is used. With none, the text is empty.
            if (typeCount > 1u)
            {
                text = "<OR>" + stringBuilder.ToString() + "</OR>";
            }
            else
            {
                text = stringBuilder.ToString();
            }
            // Every result is ANDed with a Status condition against the Deleted flag. When there
            // are no file types, the AND holds only that status SELECT.
            text = string.Concat(new string[]
            {
                "<AND><SELECT FIELD=\"Status\" CONDITION=\"TNT\">",
                DbRecordStatusFlags.Deleted.ToString("x"),
                "</SELECT>",
                text,
                "</AND>"
            });
            return text;
        }
        public static string BuildFileTreeQuery(IEnumerable<string> topLevelFolders)
        {
            StringBuilder stringBuilder = new StringBuilder();
            uint folderCount = 0u;
            foreach (string current in topLevelFolders)
            {
                string text = AssetDbHelper.NormalizedPath(current);
                // NormalizedPath strips trailing slashes, so one is put back here. For example,
                // "C:\Videos\" gives "c:/videos", which becomes "c:/videos/".
                if (!text.EndsWith("/"))
                {
                    text += "/";
                }
                stringBuilder.Append("<SELECT FIELD=\"File.Path\" CONDITION=\"PEQ\">" + AssetDbHelper.XmlEscape(text) + "</SELECT>");
                folderCount += 1u;
            }
            string result;
            // With no folders, the result is an empty string.
            if (folderCount > 1u)
            {
                result = "<OR>" + stringBuilder.ToString() + "</OR>";
            }
            else
            {
                result = stringBuilder.ToString();
            }
            return result;
        }
        public static ICollection<string> GetTopLevelFxGroups(DbEffectTypeFlags effectFlags, uint assetType)
        {
            new List<string>();
            // Matches records by asset type, by the effect flags written in hex, and by a Status
            // condition on Hidden. The results are sorted by display group.
            List<uint> list = AssetDbHelper._dbQuery.Query(string.Concat(new string[]
            {
                "<AND><SELECT FIELD=\"DataType\" CONDITION=\"EQU\">",
                assetType.ToString(),
                "</SELECT><SELECT FIELD=\"FX.TypeFlags\" CONDITION=\"TST\">",
                ((int)effectFlags).ToString("x"),
                "</SELECT><SELECT FIELD=\"Status\" CONDITION=\"TNT\">",
                DbRecordStatusFlags.Hidden.ToString("x"),
                "</SELECT></AND>"
            }), DbRecordSortKey.DisplayGroup, DbRecordSortOrder.Ascending, DbRecordSortKey.None, DbRecordSortOrder.Ascending, -1);
            HashSet<string> hashSet = new HashSet<string>();
            foreach (uint current in list)
            {
                IDbObject dbObject = AssetDbHelper._dbQuery.GetDbObject(current);
                if (dbObject != null)
                {
                    DbFxRecord dbFxRecord = dbObject.Record as DbFxRecord;
                    if (dbFxRecord != null)
                    {
                        // Keeps only the part of DisplayGroupName before the first slash. For
                        // example, "Transitions/3D/Cube" gives "Transitions", and a name with no
                        // slash is kept whole. The HashSet drops duplicates, so the returned
                        // collection carries no ordering guarantee.
                        int slashIndex = dbFxRecord.DisplayGroupName.IndexOf('/');
                        string value;
                        if (slashIndex < 0)
                        {
                            value = dbFxRecord.DisplayGroupName;
                        }
                        else
                        {
                            value = dbFxRecord.DisplayGroupName.Substring(0, slashIndex);
                        }
                        hashSet.Add(value);
                    }
                }
            }
            return hashSet;
        }
        public static bool AssetTypeExistsInDB(uint assetType)
        {
            // Only DataType is tested here, so hidden or deleted records also count.
            List<uint> list = AssetDbHelper._dbQuery.Query("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + assetType.ToString() + "</SELECT>", DbRecordSortKey.None, DbRecordSortOrder.Ascending, DbRecordSortKey.None, DbRecordSortOrder.Ascending, -1);
            return list != null && list.Count > 0;
        }
        public static ICollection<string> GetSubFxGroups(string parentGroup, DbEffectTypeFlags effectFlags, uint assetType)
        {
            new List<string>();
            // The slash after the parent group is written outside the CDATA section, so the
            // FX.Path value is the parent name followed by "/". This Query call passes only the
            // expression, with no sort arguments.
            List<uint> list = AssetDbHelper._dbQuery.Query(string.Concat(new string[]
            {
                "<AND><SELECT FIELD=\"DataType\" CONDITION=\"EQU\">",
                assetType.ToString(),
                "</SELECT><SELECT FIELD=\"FX.TypeFlags\" CONDITION=\"TST\">",
                ((int)effectFlags).ToString("x"),
                "</SELECT><SELECT FIELD=\"FX.Path\" CONDITION=\"PEQ\">",
                AssetDbHelper.XmlEscape(parentGroup),
                "/</SELECT></AND>"
            }));
            HashSet<string> hashSet = new HashSet<string>();
            foreach (uint current in list)
            {
                IDbObject dbObject = AssetDbHelper._dbQuery.GetDbObject(current);
                if (dbObject != null)
                {
                    DbFxRecord dbFxRecord = dbObject.Record as DbFxRecord;
                    if (dbFxRecord != null)
                    {
                        // Searches for a slash starting just past "parent/" and takes the next
                        // path segment. For example, with parent "Transitions" (length 11) and
                        // "Transitions/3D/Cube", the search starts at 12 and finds a slash at 14,
                        // so Substring(12, 2) gives "3D". With "Transitions/3D" there is no slash,
                        // and the rest gives "3D".
                        int slashIndex = dbFxRecord.DisplayGroupName.IndexOf('/', parentGroup.Length + 1);
                        string text;
                        if (slashIndex < 0)
                        {
                            text = dbFxRecord.DisplayGroupName.Substring(parentGroup.Length + 1);
                        }
                        else
                        {
                            text = dbFxRecord.DisplayGroupName.Substring(parentGroup.Length + 1, slashIndex - parentGroup.Length - 1);
                        }
                        // A display name that is exactly "parent/" gives an empty segment, which
                        // is skipped.
                        if (text.Length > 0)
                        {
                            hashSet.Add(text);
                        }
                    }
                }
            }
            return hashSet;
        }
        public static List<uint> GetStandardDissolveTransitions()
        {
            Guid fx_ID_Mix = new Guid("a9872a92-c2bb-40b9-a130-c8ff9c82ec46");
            Guid fx_ID_NDissolve = new Guid("7d2d28a7-51d4-4821-bd4c-6f15feae901c");
            IAssetDbQuery dbQuery = AssetDbHelper._dbQuery;
            string searchExpression = "<SELECT FIELD=\"FX.TypeFlags\" CONDITION=\"TST\">";
            int transitionFlag = (int)DbEffectTypeFlags.UseAsTransition;
            // Fetches every record flagged as a transition, then filters in memory by the two
            // fixed effect GUIDs above. The returned ids keep the query's display-group order.
            List<uint> list = dbQuery.Query(searchExpression + transitionFlag.ToString("x") + "</SELECT>", DbRecordSortKey.DisplayGroup, DbRecordSortOrder.Ascending, DbRecordSortKey.None, DbRecordSortOrder.Ascending, -1);
            List<uint> dissolveIds = new List<uint>();
            foreach (uint current in list)
            {
                IDbObject dbObject = AssetDbHelper._dbQuery.GetDbObject(current);
                if (dbObject != null)
                {
                    DbFxRecord dbFxRecord = dbObject.Record as DbFxRecord;
                    if (dbFxRecord != null)
                    {
                        if (dbFxRecord.EffectGuid == fx_ID_Mix || dbFxRecord.EffectGuid == fx_ID_NDissolve)
                        {
                            dissolveIds.Add(dbFxRecord.Id);
                        }
                    }
                }
            }
            return dissolveIds;
        }
        public static List<uint> GetTopRatedTransitions()
        {
            // The rating value goes through XmlEscape like other free text. The ids from the query
            // are returned directly, without being resolved.
            string text = AssetDbHelper.XmlEscape("5");
            return AssetDbHelper._dbQuery.Query("<AND><SELECT FIELD=\"FX.TypeFlags\" CONDITION=\"TST\">" + ((int)DbEffectTypeFlags.UseAsTransition).ToString("x") + "</SELECT><SELECT FIELD=\"Rating\" CONDITION=\"EQU\">" + text + "</SELECT></AND>", DbRecordSortKey.DisplayGroup, DbRecordSortOrder.Ascending, DbRecordSortKey.None, DbRecordSortOrder.Ascending, -1);
        }
        public static IAssetTypeRegistry AssetTypeRegistry
        {
            get
            {
                return AssetDbHelper._assetTypeRegistry;
            }
        }
        /// <summary>
        /// Returns the record itself when it is a DbFileRecord. For a DbSubRecord, it returns the
        /// SuperRecord when that is a file record. Otherwise it returns null.
        /// </summary>
        public static DbFileRecord GetFileRecord(IDbObject dbObject)
        {
            DbFileRecord dbFileRecord = dbObject.Record as DbFileRecord;
            if (dbFileRecord == null)
            {
                DbSubRecord dbSubRecord = dbObject.Record as DbSubRecord;
                if (dbSubRecord != null)
                {
                    dbFileRecord = (dbSubRecord.SuperRecord as DbFileRecord);
                }
            }
            return dbFileRecord;
        }
        //
        // Returns a normalized version of the path by:
        // * Ensuring forward slashes
        // * Removing any duplicate adjacent slashes
        // * Removing any trailing slash
        // * Making letters in the path lower case.
        //
        public static string NormalizedPath(string path)
        {
            // Backslashes become slashes, trailing slashes are trimmed, and the text is lowercased
            // before collapsing. For example, "C:\\Dir\\" ends as "c:/dir".
            string text = path.Replace('\\', '/').TrimEnd(new char[]
            {
                '/'
            }).ToLowerInvariant();
            string collapsed = null;
            // One Replace pass can leave doubled slashes; for example, "a///b" becomes "a//b". The
            // loop repeats until a pass no longer shortens the text, then returns the last stable
            // value, here "a/b".
            do
            {
                if (collapsed != null)
                {
                    text = collapsed;
                }
                collapsed = text.Replace("//", "/");
            }
            while (collapsed.Length < text.Length);
            return text;
        }
    }
}
