using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This is meant to be used in a synchronous manner.  Only 1 export template
    /// should be instantiated at a time.  The caller receive's some callback reporting
    /// progress information and final status.  The final status should be checked
    /// against Error().  The event provides the information necessary to provide an
    /// UI as currently implemented in COM.
    /// </summary>
    public interface IExportDeviceWriter : IDisposable
    {
        #region Event Support 

        /// <summary>
        /// Progress, errors and the end of a write arrive through these events. Since writes are
        /// meant to run synchronously, handlers must be attached before a write starts or its
        /// events are missed.
        /// </summary>
        event EventHandler<UpdateEventArgs>         Update;
        event EventHandler<DisplayErrorEventArgs>   DisplayError;
        event EventHandler<ExportEndedEventArgs>    ExportEnded;
        /// <summary>
        /// StateChanged carries plain EventArgs, with no detail about what changed.
        /// </summary>
        event EventHandler                          StateChanged;

        #endregion

        /// <summary>
        /// Get device name.
        /// </summary>
        /// <returns>Device name.</returns>
        string GetName();

        /// <summary>
        /// Get path to the device.
        /// </summary>
        /// <returns>Path to device.</returns>
        string GetPath();

        /// <summary>
        /// Eject media from device.
        /// </summary>
        bool Eject();

        /// <summary>
        /// Load media into device.  This may fail if the device refuses to damage the media.
        /// </summary>
        /// <returns>True if successful</returns>
        bool Load();

        /// <summary>
        /// Write image to device.
        /// </summary>
        /// <param name="imageFile">Image file.</param>
        /// <param name="eject">Eject media after writing.</param>
        /// <returns>True if successful, false otherwise.</returns>
        bool WriteImage(string imageFile, bool eject);

        /// <summary>
        /// Write a folder to device.  Typically DVD format is given as input location.
        /// </summary>
        /// <param name="location">Source folder location.</param>
        /// <param name="discName">Name of disc.</param>
        /// <param name="eject">Eject media after writing.</param>
        /// <returns>True if successful, false otherwise.</returns>
        bool WriteFolder(string location, string discName, bool eject);

        /// <summary>
        /// Write data to device.  The "locations" parameter is a collection of directories and files to be written.
        /// </summary>
        /// <param name="locations">Directories and files to be written.</param>
        /// <param name="discName">Name of disc.</param>
        /// <param name="eject">Eject media after writing.</param>
        /// <returns>True if successful, false otherwise.</returns>
        bool WriteData(IList<string> locations, string discName, bool eject);

        /// <summary>
        /// Get device id.
        /// </summary>
        /// <returns>Device id.</returns>
        long GetId();

        /// <summary>
        /// Unlike Eject, Load and the write methods, EraseMedia returns void, so its outcome is not
        /// given as a return value.
        /// </summary>
        void EraseMedia(bool fastErase);

        /// <summary>
        /// Check whether media is mounted in devide.
        /// </summary>
        /// <returns>True if media is mounted.</returns>
        bool IsMediaMounted();

        /// <summary>
        /// Get the media's info.
        /// </summary>
        DriveMediaInfo GetMediaInfo();

        /// <summary>
        /// This is public, so any holder of the writer can raise StateChanged.
        /// </summary>
        void OnStateChanged();
    }
}
