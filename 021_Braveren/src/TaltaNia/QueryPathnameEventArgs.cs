/*
 * Has the same shape as the file-name query, but the answer comes back through PathName. The
 * raiser supplies a default extension, a default name and a save flag, and a handler fills in the
 * path.
 */
using System;

namespace Braveren.TaltaNia
{
    public class QueryPathnameEventArgs : System.EventArgs
    {
        bool _save;
        string _defaultName;
        string _defaultExtension;
        /// <summary>
        /// Null until a handler sets PathName.
        /// </summary>
        string _pathName;

        /// <summary>
        /// Takes the extension before the name; because both are strings, swapping them compiles
        /// without error.
        /// </summary>
        public QueryPathnameEventArgs(string defaultExtension, string defaultName, bool save)
        {
            this._save = save;
            this._defaultName = defaultName;
            this._defaultExtension = defaultExtension;
        }

        public string DefaultName
        {
            get
            {
                return this._defaultName;
            }
        }

        public string DefaultExtension
        {
            get
            {
                return this._defaultExtension;
            }
        }

        public bool Save
        {
            get
            {
                return this._save;
            }
        }

        public string PathName
        {
            get
            {
                return this._pathName;
            }

            set
            {
                this._pathName = value;
            }
        }
    }
}
