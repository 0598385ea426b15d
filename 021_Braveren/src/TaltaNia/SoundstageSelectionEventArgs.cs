/*
 * Event data holding a target ID, a selection cookie and a selection duration, all without
 * setters.
 */
using System;

namespace Braveren.TaltaNia
{
    public class SoundstageSelectionEventArgs : System.EventArgs
    {
        string _target_id;
        string _selection_cookie;
        MTime _selection_duration;

        /// <summary>
        /// Leaves both strings null and the duration at its default value. With no setters, an
        /// instance built this way stays empty.
        /// </summary>
        public SoundstageSelectionEventArgs()
        {
        }

        /// <summary>
        /// Fills all three fields; nothing validates them.
        /// </summary>
        public SoundstageSelectionEventArgs(string targetId, string cookie, MTime duration)
        {
            this._target_id = targetId;
            this._selection_cookie = cookie;
            this._selection_duration = duration;
        }

        public string TargetId
        {
            get { return this._target_id; }
        }

        public string SelectionCookie
        {
            get { return this._selection_cookie; }
        }

        public MTime SelectionDuration
        {
            get { return this._selection_duration; }
        }
    }

}
