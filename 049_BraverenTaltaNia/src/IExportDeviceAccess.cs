using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Used to enumerate devices available for writing.
    /// </summary>
    public interface IExportDeviceAccess : IDisposable
    {
        /// <summary>
        /// Each writer is IDisposable in its own right, apart from disposing this access object.
        /// </summary>
        IEnumerable<IExportDeviceWriter> DeviceWriters
        {
            get;
        }

        event EventHandler StateChanged;

        /// <summary>
        /// OnStateChanged is public on the interface, so any holder can raise StateChanged.
        /// </summary>
        void OnStateChanged();

        /// <summary>
        /// Enumerate fills DeviceWriters and returns nothing, so the result is read from the
        /// property afterwards.
        /// </summary>
        void Enumerate();
    }
}
