/*
 * Carries the result of a record-removal command along with the files that were not deleted, the
 * name of the record in progress and a cancel flag. Only the not-deleted list is fixed at
 * construction; the name and flag can be set later.
 */
using Braveren.AppFramework;
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetDb
{
    class CAssetDbRemoveRecordCommandInfo : CommandInfo, IAssetDbRemoveRecordCommandInfo
    {
        public CAssetDbRemoveRecordCommandInfo(Type type, bool success, long uniqueid, bool bSimulate, CommandExecutionMode execMode, List<string> notDeletedFiles)
            : base(type, success, uniqueid, bSimulate, execMode, null)
        {
            // Copies the given items into the object's own list; a null list throws
            // ArgumentNullException.
            _notDeletedFiles.InsertRange(0, notDeletedFiles);
        }

        public virtual string[] NotDeletedFiles
        {
            get
            {
                // Returns a new array on each call, so callers cannot change the stored list.
                return _notDeletedFiles.ToArray();
            }
        }

        public virtual string CurrentRecordName
        {
            get
            {
                return _currentRecordName;
            }
            set
            {
                _currentRecordName = value;
            }
        }

        public virtual bool IsCanceled
        {
            get
            {
                return this._isCanceled;
            }
            set
            {
                this._isCanceled = value;
            }
        }

        readonly List<string> _notDeletedFiles = new List<string>();
        bool _isCanceled = false;
        string _currentRecordName;
    }
}
