/*
 * Event data with one Succeed flag, set once by the constructor and read-only outside the class.
 */
using System;

namespace Braveren.TaltaNia
{  
    public class ExportEndedEventArgs : System.EventArgs
    {
        public ExportEndedEventArgs(bool succeed)
        {
            this.Succeed = succeed;
        }

        public bool Succeed { get; private set; }
    }
}
