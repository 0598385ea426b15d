/*
 * Holds the tag list and optional system tag class id for commands that work on several tags. The
 * properties only store values. AssetDbDeleteTagsCmd, a subclass, treats a null or empty
 * SysTagClassId as plain tags and any other value as the class of system tags to use.
 */
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Base class for commands working on a list of tags.
    /// </summary>
    [Serializable]
    abstract class AssetDbTagsBaseCmd : AssetDbBaseCmd, IAssetDbTagsBaseCmd
    {
        /// <summary>
        /// Construct an AssetDbTagsBaseCmd.
        /// </summary>
        public AssetDbTagsBaseCmd(Type interfaceType, string name)
            : base(interfaceType, name)
        {
        }

        public virtual string SysTagClassId
        {
            get
            {
                return _tagClass;
            }
            set
            {
                _tagClass = value;
            }
        }

        public virtual IList<string> Tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }

        private string _tagClass;
        private IList<string> _tags;
    }
}
