/*
 * Adds to record commands a list of tag names and an optional system tag class id. Both are stored
 * as given with no checks, and Tags stays null until it is set.
 */
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Base class of the commands which work on tags of database records.
    /// </summary>
    [Serializable]
    internal abstract class AssetDbRecordTagBaseCmd : AssetDbRecordBaseCmd, IAssetDbTagsBaseCmd
    {
        private string _tagClass;
        private IList<string> _tags;

        public AssetDbRecordTagBaseCmd(Type interfaceType, string name)
            : base(interfaceType, name)
        {
        }

        public virtual IList<string> Tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        public virtual string SysTagClassId
        {
            get { return _tagClass; }
            set { _tagClass = value; }
        }
    }
}
