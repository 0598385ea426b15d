/*
 * Event data carrying a save flag from the raiser and a Folder answer from a handler.
 */
using System;

namespace Braveren.TaltaNia
{
    public class QueryFolderEventArgs : System.EventArgs
    {
        bool _save;
        /// <summary>
        /// Null until a handler assigns Folder.
        /// </summary>
        String _folder;

        public QueryFolderEventArgs(bool save)
        {
            this._save = save;
        }

        public bool Save
        {
            get { return this._save; }
        }

        public string Folder
        {
            get
            {
                return this._folder;
            }

            set
            {
                this._folder = value;
            }
        }
    }
}
