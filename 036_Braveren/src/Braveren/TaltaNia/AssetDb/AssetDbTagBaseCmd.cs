/*
 * Adds to the command base one tag name and an optional system tag class id. AssetDbAddTagPathCmd
 * treats a null or empty class id as an ordinary tag and a null Tag as failure.
 */
using System;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Base class of the commands which work on a single tag.
    /// </summary>
    [Serializable]
    internal abstract class AssetDbTagBaseCmd : AssetDbBaseCmd, IAssetDbTagBaseCmd
    {
        private string _tagClass;
        private string _tag;

        public AssetDbTagBaseCmd(Type interfaceType, string name)
            : base(interfaceType, name)
        {
        }

        public virtual string SysTagClassId
        {
            get { return _tagClass; }
            set { _tagClass = value; }
        }

        public virtual string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
    }
}
