/*
 * Event data with a Param and a Description, set once by the constructor (param first) and
 * read-only afterwards.
 */
using System;

namespace Braveren.TaltaNia
{
    public class NotificationEventArgs : System.EventArgs
    {
        public NotificationEventArgs(string param, string description)
        {
            Description = description;
            Param = param;
        }

        public string Description { get; private set; }

        public string Param { get; private set; }
    }
}
