/*
 * Event data in which the raiser offers a default name, a default extension and a save flag, and a
 * handler answers by setting FileName.
 */
using System;

namespace Braveren.TaltaNia
{
    public class QueryFilenameEventArgs : System.EventArgs
    {
        bool _save;
        string _defaultName;
        string _defaultExtension;
        /// <summary>
        /// Null until a handler sets FileName; nothing in this class checks the answer.
        /// </summary>
        string _fileName;

        /// <summary>
        /// The extension comes before the name here, the reverse of the property order. Because
        /// both are strings, swapping them still compiles.
        /// </summary>
        public QueryFilenameEventArgs(string defaultExtension, string defaultName, bool save)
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

        public string FileName
        {
            get
            {
                return this._fileName;
            }

            set
            {
                this._fileName = value;
            }
        }
    }
}
