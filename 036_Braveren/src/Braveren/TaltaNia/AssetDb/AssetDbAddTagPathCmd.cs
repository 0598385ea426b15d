/*
 * Adds a tag and each of its ancestor paths, split on a configurable separator. They are added as
 * ordinary tags, or as system tags of that class when SysTagClassId is set. DoCore records in
 * _createdTags only the tags it actually created. UndoCore walks the same prefixes and deletes
 * just those, so tags that existed beforehand survive an undo. UndoCore therefore relies on a
 * prior DoCore on the same instance.
 */
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Adds a tag path to the database. Every parent path of the tag which doesn't exist yet is added as a tag too.
    /// </summary>
    [Serializable]
    internal class AssetDbAddTagPathCmd : AssetDbTagBaseCmd, IAssetDbAddTagPathCmd
    {
        private char _separator;
        /// <summary>
        /// Tags created by the last DoCore run; DeleteTag consults it to decide which tags undo may
        /// remove.
        /// </summary>
        private List<string> _createdTags;

        public AssetDbAddTagPathCmd()
            : base(typeof(IAssetDbAddTagPathCmd), "AddTagPath")
        {
            // Default separator; PathSeparator has only a setter to change it.
            _separator = '/';
        }

        public override string Description
        {
            get { return "Add tag path to database"; }
        }

        public override string UniqueName
        {
            get { return "Add " + Tag + " to database"; }
        }

        public virtual char PathSeparator
        {
            set { _separator = value; }
        }

        public override void DoCore()
        {
            if (Tag == null)
            {
                Success = false;
                return;
            }

            _createdTags = new List<string>();

            // Leading separators are dropped so the first prefix is not empty: for "/a/b/c" path
            // is "a/b/c", the loop adds "a" then "a/b", and the final call adds the untrimmed
            // "/a/b/c".
            string path = Tag.TrimStart(_separator);
            int index = path.IndexOf(_separator, 0);
            while (index >= 0)
            {
                // Each call overwrites Success, so after the method only the result for the full
                // tag remains.
                Success = AddTag(path.Substring(0, index));
                index = path.IndexOf(_separator, index + 1);
            }

            Success = AddTag(Tag);
        }

        public override bool UndoCore()
        {
            if (Tag == null)
            {
                Success = false;
                return Success;
            }

            string path = Tag.TrimStart(_separator);
            int index = path.IndexOf(_separator, 0);
            while (index >= 0)
            {
                Success = DeleteTag(path.Substring(0, index));
                index = path.IndexOf(_separator, index + 1);
            }

            // The full tag is deleted last, after its prefixes, in the same order DoCore added
            // them.
            Success = DeleteTag(Tag);
            return Success;
        }

        private bool AddTag(string tag)
        {
            bool result = true;

            if (string.IsNullOrEmpty(SysTagClassId))
            {
                if (!AssetDbQuery.QueryTag(tag))
                {
                    result = AssetDb.AddTag(tag);
                    if (result)
                    {
                        _createdTags.Add(tag);
                    }
                }
            }
            else if (!AssetDbQuery.QuerySystemTag(SysTagClassId, tag))
            {
                result = AssetDb.AddSystemTag(SysTagClassId, tag);
                if (result)
                {
                    _createdTags.Add(tag);
                }
            }

            return result;
        }

        private bool DeleteTag(string tag)
        {
            bool result = true;

            if (string.IsNullOrEmpty(SysTagClassId))
            {
                // Only tags recorded as created by DoCore are deleted; any other tag is left alone
                // and counts as success.
                if (_createdTags.Contains(tag))
                {
                    result = AssetDb.DeleteTag(tag);
                }
            }
            else if (_createdTags.Contains(tag))
            {
                result = AssetDb.DeleteSystemTag(SysTagClassId, tag);
            }

            return result;
        }
    }
}
