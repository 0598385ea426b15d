/*
 * Turns operator IDs into records read from XML description files in the plugin directories. The
 * first lookup scans every directory under a lock on _files, mapping each valid record's ID to its
 * file. Records then come from CXMLOperatorRecordCache, or on a cache miss are reread from their
 * file and checked that the file still holds a valid record with that ID. Every public getter goes
 * through GetRecord and gives null for an unknown operator. InitializeDirectories, UpdateDirectory
 * and ReEnumerateOperators change the file map and then raise ResetAll outside the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Braveren.TaltaNia
{
    public partial class CXMLOperatorManager
    {
        // The description file of each operator found in the plugin directories, by its ID.
        private readonly Dictionary<OperatorId, string> _files = new Dictionary<OperatorId, string>();
        /// <summary>
        /// False until the first Enumerate; before then UpdateDirectory does nothing.
        /// </summary>
        private bool _enumerated;

        /// <summary>
        /// The record of an operator: the cached one, else read again from its description file;
        /// null for an operator no description in the plugin directories names.
        /// </summary>
        private CXMLOperatorRecord GetRecord(OperatorId id)
        {
            // The cache is read outside the lock; only the file map is guarded.
            CXMLOperatorRecord record = CXMLOperatorRecordCache.Get(id);
            if (record != null)
            {
                return record;
            }
            string file;
            // The lock covers enumeration and map lookup; reading the file happens after it is
            // released.
            lock (_files)
            {
                if (!_enumerated)
                {
                    Enumerate();
                }
                if (!_files.TryGetValue(id, out file))
                {
                    return null;
                }
            }
            record = ReadRecord(file);
            // The file may have changed since the scan, so an unreadable file, an invalid record
            // or a record with another ID gives null and is not cached.
            if (record == null || !record.IsValid || record.ID != id)
            {
                return null;
            }
            // Later lookups of this ID hit the cache until ReEnumerateOperators clears it.
            CXMLOperatorRecordCache.Set(record);
            return record;
        }

        private static CXMLOperatorRecord ReadRecord(string file)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Only XML and IO errors (a missing file is an IOException) give null; other
                // exceptions, such as denied access, reach the caller.
                doc.Load(file);
            }
            catch (XmlException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            // The record keeps the file's last write time.
            return new CXMLOperatorRecord(doc, File.GetLastWriteTime(file));
        }

        // Finds the operator descriptions (*.xml) of every plugin directory.
        private void Enumerate()
        {
            // Cleared first, so directories dropped from the list leave no entries behind.
            _files.Clear();
            foreach (XMLOperatorDirectory dir in PluginSettings.TheList)
            {
                ScanDirectory(dir);
            }
            _enumerated = true;
        }

        private void ScanDirectory(XMLOperatorDirectory dir)
        {
            if (!string.IsNullOrEmpty(dir.path) && Directory.Exists(dir.path))
            {
                // Recursive: *.xml files in every subfolder are read.
                foreach (string file in Directory.GetFiles(dir.path, "*.xml", SearchOption.AllDirectories))
                {
                    CXMLOperatorRecord record = ReadRecord(file);
                    if (record != null && record.IsValid)
                    {
                        // When two files give the same ID, the one read last wins.
                        _files[record.ID] = file;
                    }
                }
            }
            // Marked initialized even when the path is empty or missing.
            dir.initialized = true;
        }

        public virtual IOperatorTypeDescription GetOperatorTypeDescription(OperatorId ID)
        {
            CXMLOperatorRecord record = GetRecord(ID);
            return record == null ? null : record.TypeDescription;
        }

        public virtual IOperatorEditorDescription GetEditorDescription(OperatorId ID)
        {
            CXMLOperatorRecord record = GetRecord(ID);
            return record == null ? null : record.GetEffectEditorDescription();
        }

        public virtual IOperatorEditorDescription GetEditorDescription(OperatorId ID, int EditorID)
        {
            CXMLOperatorRecord record = GetRecord(ID);
            return record == null ? null : record.GetEffectEditorDescription(EditorID);
        }

        public virtual IOperatorInitializationData GetInitializationData(OperatorId ID)
        {
            CXMLOperatorRecord record = GetRecord(ID);
            return record == null ? null : record.InitializationData;
        }

        public virtual IOperatorInputs GetOperatorInputs(OperatorId ID)
        {
            CXMLOperatorRecord record = GetRecord(ID);
            return record == null ? null : record.Inputs;
        }

        /// <summary> The operator's default properties, new on each call, their texts translated. </summary>
        public virtual IOperatorProperty GetOperatorProperties(OperatorId ID)
        {
            CXMLOperatorRecord record = GetRecord(ID);
            // Each call gets the record's Parameters, which the summary says are new on each call.
            IOperatorProperty prop = record == null ? null : record.Parameters;
            TranslateStringValues(prop);
            return prop;
        }

        public virtual IOperatorProperty GetUpdatedOperatorProperties(IOperatorProperty inProp)
        {
            // A null inProp passes null as the defaults as well.
            return GetUpdatedOperatorProperties(inProp, inProp == null ? null : GetOperatorProperties((OperatorId)inProp.ID));
        }

        /// <summary> The plugin directories become the given ones (found anew). </summary>
        public virtual void InitializeDirectories(IList<string> Pathes)
        {
            List<XMLOperatorDirectory> list = new List<XMLOperatorDirectory>();
            if (Pathes != null)
            {
                foreach (string path in Pathes)
                {
                    // Every new directory gets Guid.Empty and 0 for its other two values.
                    list.Add(new XMLOperatorDirectory(path, Guid.Empty, 0));
                }
            }
            PluginSettings.TheList = list;
            // Scans at once and clears the cache, even if nothing had been enumerated yet.
            ReEnumerateOperators();
        }

        /// <summary> The descriptions of one plugin directory are found anew. </summary>
        public virtual void UpdateDirectory(string Path)
        {
            lock (_files)
            {
                if (!_enumerated)
                {
                    return;
                }
                foreach (XMLOperatorDirectory dir in PluginSettings.TheList)
                {
                    // Paths match case-insensitively but must otherwise be the same string.
                    if (string.Equals(dir.path, Path, StringComparison.OrdinalIgnoreCase))
                    {
                        // A rescan adds or overwrites entries; entries for deleted files stay, and
                        // GetRecord then returns null for them because reading fails. Cached
                        // records are kept.
                        ScanDirectory(dir);
                    }
                }
            }
            // Raised after the lock is released.
            RaiseChanged(OperatorChangedAction.ResetAll, null);
        }

        /// <summary> Every plugin directory's descriptions are found anew; the cached records are dropped. </summary>
        public virtual void ReEnumerateOperators()
        {
            lock (_files)
            {
                // Cleared so the next lookups reread files from the new scan.
                CXMLOperatorRecordCache.Clear();
                Enumerate();
            }
            RaiseChanged(OperatorChangedAction.ResetAll, null);
        }

        public virtual bool IsLocked(OperatorId ID)
        {
            return Module1.IsOperatorLocked(ID);
        }

        public virtual void Reset()
        {
            ReEnumerateOperators();
        }

        protected void raise_Changed(object sender, OperatorChangedAction action, IOperatorTypeDescription EffectTypeDescription)
        {
            // Copied to a local so that an unsubscribe between the check and the call cannot leave
            // null.
            OperatorManagerChangedEventHandler handler = Changed;
            if (handler != null)
            {
                handler(sender, action, EffectTypeDescription);
            }
        }
    }
}
