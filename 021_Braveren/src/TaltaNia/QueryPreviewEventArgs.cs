/*
 * Event data with one public field, WantPreview, which starts false and which a handler may set.
 */
using System;

namespace Braveren.TaltaNia
{
    public class QueryPreviewEventArgs : System.EventArgs
    {
        public bool WantPreview;

        public QueryPreviewEventArgs()
        {

        }
    }
}
