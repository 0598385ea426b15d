using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// An update reported by the update service.
    /// </summary>
    public class PSUpdateEventArgs : EventArgs
    {
    }
}
