/*
 * Gives the watcher layer one object for both sides of the asset database: writes go to the asset
 * database service, while reads and queries go to the asset query service. Lookups by key pattern
 * become XML-like query strings. These combine one condition per file or effect asset type with
 * optional path, name and extension conditions taken from a file pattern. The constructor
 * subscribes to database change notifications and re-raises the database-started action as
 * DbStarted. Shutdown drops that subscription.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Braveren.AppFramework;
using BraverenServices=Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    internal class AssetWatcherDBAccess : IAssetWatcherDBAccess
    {

        #region IAssetWatcherDBAccess Members

        public event EventHandler DbStarted;
        private IAssetDb _assetDb;
        private IAssetDbQuery _assetDbQuery;
        private AssetWatcherConflictCallback _conflictCallback;
        private IAssetTypeRegistry _assetTypeRegistry;

        public AssetWatcherConflictCallback ConflictCallback
        {
            get
            {
                return _conflictCallback;
            }
            set
            {
                _conflictCallback = value;
            }
        }

        public bool IsDbRunning
        {
            get
            {
                return _assetDbQuery.IsRunning;
            }
        }
        #endregion

        #region constructor
        public AssetWatcherDBAccess()   
        {
            _assetDb=Braveren.AppFramework.PublicInterface.Get<IAssetDb>();
            _assetDbQuery=Braveren.AppFramework.PublicInterface.Get<IAssetDbQuery>();
            _assetTypeRegistry =Braveren.AppFramework.PublicInterface.Get<IAssetTypeRegistry>();
          
            _assetDbQuery.AssetDbChanged += new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
        }

        void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (e.Action == AssetDbChangedAction.DBStarted)
            {
                if (DbStarted != null)
                    DbStarted(this, new EventArgs());
            }
        }
        public void Shutdown()
        {
            // Removal works with a new delegate instance because delegates compare equal by target
            // and method.
            _assetDbQuery.AssetDbChanged -= new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
        }
        #endregion

        public AssetDb.IDbObject GetDbObject(DbRecordKeyPattern key)
        {
            uint id;
            if (_assetDbQuery.FindRecord(key, out id))
            {
               return  _assetDbQuery.GetDbObject(id);
            }
            return null;
        }

        public IDbObject GetDbObject(uint recordId)
        {
            return _assetDbQuery.GetDbObject(recordId);
        }

        public int GetDbMatchCount(DbRecordKeyPattern key)
        {
            DbFileRecordKeyPattern filePattern = key as DbFileRecordKeyPattern;
            
            // Returns zero without querying for a non-file pattern, or for one with neither a CRC
            // nor a pattern.
            if (filePattern == null || (filePattern.Crc == Guid.Empty && string.IsNullOrEmpty(filePattern.Pattern)))
            {
                return 0;
            }

            string query = null;
            
            // A non-empty CRC takes precedence, so a key carrying both a CRC and a pattern is
            // counted by exact CRC match only.
            if (filePattern.Crc != Guid.Empty)
            {
                // Format D writes the GUID as hex digits in hyphenated groups.
                query = "<SELECT FIELD=\"File.CRC\" CONDITION=\"EQU\">" + filePattern.Crc.ToString("D") + "</SELECT>";
            }
            else
            { 
                query =GetFilePatternQuery(filePattern.Pattern);
            }
           
            return _assetDbQuery.Query(query).Count;
        }

        /// <summary>
        /// The type dispatch runs at call time and throws at once for other pattern types. The
        /// helpers are iterators, so their queries run only when the result is enumerated.
        /// </summary>
        public IEnumerable<IDbObject> GetDbObjects(DbRecordKeyPattern key)
        {
            DbFileRecordKeyPattern fileKey = key as DbFileRecordKeyPattern;
            if (fileKey != null)
            {
                return GetDbObjectsFilePattern(fileKey);
            }

            DbFxRecordKeyPattern fxKey = key as DbFxRecordKeyPattern;
            if (fxKey != null)
            {
                return GetDbObjectsFxPattern(fxKey);
            }

            throw new ArgumentException("GetDbObjects() not implemented for this pattern type");
        }

        private IEnumerable<IDbObject> GetDbObjectsFilePattern(DbFileRecordKeyPattern filePattern)
        {
            // A null pattern yields nothing. An empty one falls through to a type-only query that
            // matches records of every file asset type.
            if (filePattern.Pattern == null)
            {
                yield break;
            }

            string query = GetFilePatternQuery(filePattern.Pattern);
            List<uint> list = _assetDbQuery.Query(query);

            if (list.Count > 0)
            {
                foreach (uint id in list)
                {
                    // Ids whose object lookup returns null are skipped.
                    IDbObject rec = _assetDbQuery.GetDbObject(id);
                    if (rec != null)
                    {
                        yield return rec;
                    }
                }
            }
        }

        private IEnumerable<IDbObject> GetDbObjectsFxPattern(DbFxRecordKeyPattern fxPattern)
        {
            StringBuilder query = new StringBuilder();

            int count = 0;
            // One DataType condition per effect asset type: wrapped in OR when there are two or
            // more, used bare when there is one, and empty when there are none.
            foreach (uint assetTypeId in _assetTypeRegistry.FxAssetTypeIds)
            {
                query.Append("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + assetTypeId.ToString() + "</SELECT>");
                count++;
            }

            string innerQuery;
            if (count > 1)
            {
                 innerQuery= "<OR>" + query.ToString() + "</OR>";
            }
            else
            {
                innerQuery = query.ToString();
            }

            List<uint> list = _assetDbQuery.Query(innerQuery);
            if (list.Count > 0)
            {
                foreach (uint id in list)
                {
                    yield return _assetDbQuery.GetDbObject(id);
                }
            }
        }




        public IEnumerable<IDbObject> GetSubDbObjects(IDbObject superDbObject)
        {
            // Children are found by the parent's record Id. A null superDbObject or record throws
            // on first enumeration, not at call time.
            List<uint> list = _assetDbQuery.FindSubRecords(superDbObject.Record.Id);
            if (list.Count > 0)
            {
                foreach (uint id in list)
                {
                    yield return _assetDbQuery.GetDbObject(id);
                }
            }
        }


        /// <summary>
        /// Puts together a query to match a file pattern.
        ///  
        /// A given pattern might just specify the path of a folder (meaning
        /// all file loads within the folder), or
        /// the name of a file or just the extension or some combination.
        /// </summary>
        private string GetFilePatternQuery(string pattern)
        {

            StringBuilder query = new StringBuilder();

            int count = 0;
            // Same type-condition scheme as the effect query, applied to file asset types.
            foreach (uint assetTypeId in _assetTypeRegistry.FileAssetTypeIds)
            {
                query.Append("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + assetTypeId.ToString() + "</SELECT>");
                count++;
            }

            string typepart = null;
            if (count > 1)
            {
                 typepart = "<OR>" + query.ToString() + "</OR>";
            }
            else
            {
                typepart= query.ToString();
            }
           

            if (!string.IsNullOrEmpty(pattern))
            {
                /* Split pattern in 3 components - path, name, extension. */
                string normPath = pattern.Replace('\\', '/');

                // Without a slash, LastIndexOf returns -1, which gives an empty path and so no
                // path condition.
                int slash = normPath.LastIndexOf('/');
                string path = normPath.Substring(0, slash + 1);

                int dot = normPath.LastIndexOf('.');

                string name = null;
                string ext = null;
                // Name and extension are split off only when a dot follows the last slash.
                // Example: C:\Music\song.mp3 normalizes to C:/Music/song.mp3 with slash 8 and dot
                // 13, giving path C:/Music/, name song and extension .mp3. For .mp3 alone, slash
                // -1 and dot 0 give an empty name and extension .mp3.
                if (dot > slash)
                {
                    name = normPath.Substring(slash + 1, dot - slash - 1);
                    ext = normPath.Substring(dot);
                }

                /*
                 * Create the query statements for the various attributes. 
                 */
                string query2 = "";

                if (!string.IsNullOrEmpty(path))
                {

                    // The EQU form drops the trailing slash. When a file name is present, only
                    // this exact folder match is added.
                    string query2a = "<SELECT FIELD=\"File.Path\" CONDITION=\"EQU\">" + path.TrimEnd(new char[] { '/' }) + "</SELECT>";
                    if (!string.IsNullOrEmpty(name))
                    {
                        query2 += query2a;
                    }
                    else
                    {
                        // Without a name, the path keeps its trailing slash for a PEQ condition,
                        // which is ORed with the exact folder match.
                        string query2b = "<SELECT FIELD=\"File.Path\" CONDITION=\"PEQ\">" + path + "</SELECT>";
                        query2 += String.Format("<OR>{0}{1}</OR>", query2a, query2b);
                    }
                }
                if (!string.IsNullOrEmpty(name))
                {
                    query2 += ("<SELECT FIELD=\"File.Name\" CONDITION=\"PEQ\">" + name + "</SELECT>");
                }

                if (!string.IsNullOrEmpty(ext))
                {
                    query2 += ("<SELECT FIELD=\"File.Extension\" CONDITION=\"PEQ\">" + ext + "</SELECT>");
                }

                if (!string.IsNullOrEmpty(query2))
                {
                    // Type conditions and attribute conditions are ANDed. The song.mp3 example
                    // gives AND of the type part, File.Path EQU C:/Music, File.Name PEQ song and
                    // File.Extension PEQ .mp3.
                    typepart = String.Format("<AND>{0}{1}</AND>", typepart, query2);
                }
            }

            return typepart.ToString();
        }



        #region IAssetDb Members

        public void RemoveRecord(uint recordId)
        {
            _assetDb.RemoveRecord(recordId);
        }

        /// <summary>
        /// A key that matches nothing is ignored.
        /// </summary>
        public void RemoveRecord(DbRecordKeyPattern key)
        {
            uint id;
            if (_assetDbQuery.FindRecord(key, out id))
            {
                _assetDb.RemoveRecord(id);
            }
        }

        public void RemoveRecords(string query)
        {
            _assetDb.RemoveRecords(query);
        }

        public void AddRecord(DbRecord record)
        {
            _assetDb.AddRecord(record);
        }
        public void UpdateRecord(DbRecord record)
        {
            _assetDb.UpdateRecord(record);
        }

        public uint FindRecordMatchingCrc(Guid crc)
        {
            return _assetDbQuery.FindRecordMatchingCrc(crc);
        }

        #endregion
    }
}
