/*
 * Holds a command's target records in two forms: a serialized list of record ids and a
 * non-serialized list of DbRecord objects. Callers may set either one. Prologue copies ids from
 * records when only records were given. Records rebuilds the objects from ids through the query
 * service when none are held, for example after deserialization.
 */
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Base class of the commands which work on database records.
    /// </summary>
    [Serializable]
    internal abstract class AssetDbRecordBaseCmd : AssetDbBaseCmd, IAssetDbRecordBaseCmd
    {
        private IList<uint> _recordIds;
        [NonSerialized]
        private IList<DbRecord> _records;

        public AssetDbRecordBaseCmd(Type interfaceType, string name)
            : base(interfaceType, name)
        {
        }

        public virtual IList<uint> RecordIds
        {
            get
            {
                if (_recordIds == null)
                {
                    _recordIds = new List<uint>();
                }
                return _recordIds;
            }
        }

        public virtual uint RecordId
        {
            get
            {
                // Returns the first id, or uint.MaxValue when no id is set.
                if (_recordIds != null && _recordIds.Count != 0)
                {
                    return _recordIds[0];
                }
                return uint.MaxValue;
            }
            set
            {
                // Replaces any earlier ids with the single value.
                RecordIds.Clear();
                RecordIds.Add(value);
            }
        }

        public virtual IList<DbRecord> Records
        {
            get
            {
                // Built once on first read; ids without a database object are skipped, so the list
                // can be shorter than RecordIds, and later id changes are not reflected.
                if (_records == null)
                {
                    _records = new List<DbRecord>();
                    if (_recordIds != null)
                    {
                        foreach (uint recordId in _recordIds)
                        {
                            IDbObject dbObject = AssetDbQuery.GetDbObject(recordId);
                            if (dbObject != null)
                            {
                                _records.Add(dbObject.Record);
                            }
                        }
                    }
                }
                return _records;
            }
        }

        public virtual DbRecord Record
        {
            set
            {
                _records = new List<DbRecord> { value };
                // Keeps the id list in step with the single record.
                RecordId = value.Id;
            }
        }

        public override bool CanDo()
        {
            // Replaces the base check: it needs only a record or an id, not the query service
            // state.
            return (_recordIds != null && _recordIds.Count > 0)
                || (_records != null && _records.Count > 0);
        }

        public override void Prologue()
        {
            // Ids are filled from records only when none were set, so explicitly set ids take
            // precedence.
            if (_records != null && (_recordIds == null || _recordIds.Count == 0))
            {
                foreach (DbRecord record in _records)
                {
                    RecordIds.Add(record.Id);
                }
            }
        }
    }
}
