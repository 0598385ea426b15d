/*
 * Event data holding a display name, a selection cookie and a default duration. All three are set
 * by the constructor and have no setters.
 */
using System;

namespace Braveren.TaltaNia
{
    public class SoundstageSaveEventArgs : System.EventArgs
    {
        string _display_name;
        string _selection_cookie;
        MTime _default_duration;

        /// <summary>
        /// The duration is stored as given, and neither string is checked for null or empty.
        /// </summary>
        public SoundstageSaveEventArgs(string displayName, string cookie, MTime duration)
        {
            this._display_name = displayName;   
            this._selection_cookie = cookie;
            this._default_duration = duration;
        }

        public string DisplayName
        {
            get { return this._display_name; }
        }

        public string SelectionCookie
        {
            get { return this._selection_cookie; }
        }

        public MTime DefaultDuration
        {
            get { return this._default_duration; }
        }
    }
}
