/*
 * Writer that answers with constants: id 2, a fixed drive name, path F:\, and media info for a
 * writable, non-erasable BD-R disc. Every write, load, eject and erase call does nothing and
 * reports success, and the class raises none of its events.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using System.Management;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class FakeDeviceAccess1 : IExportDeviceWriter
    {
        #region IExportDeviceWriter Members

        public event EventHandler<DisplayErrorEventArgs> DisplayError;

        public bool Eject()
        {
            return true;
        }

        public long GetId()
        {
            // The id 2 sets this writer apart from FakeDeviceAccess2, which returns 3.
            return 2;
        }

        public void EraseMedia(bool fastErase)
        {
        }

        public event EventHandler<ExportEndedEventArgs> ExportEnded;

        public string GetName()
        {
            return "Samsung DVDBD-ROM";
        }

        public string GetPath()
        {
            return "F:\\";
        }

        public bool IsMediaMounted()
        {
            return true;
        }

        public bool Load()
        {
            return true;
        }

        public event EventHandler<UpdateEventArgs> Update;

        /// <summary>
        /// WriteData, WriteFolder and WriteImage all return true whatever the arguments, and the
        /// eject flag has no effect.
        /// </summary>
        public bool WriteData(System.Collections.Generic.IList<string> locations, string discName, bool eject)
        {
            return true;
        }

        public bool WriteFolder(string location, string discName, bool eject)
        {
            return true;
        }

        public bool WriteImage(string imageFile, bool eject)
        {
            return true;
        }

        public void OnStateChanged()
        {
        }

        public event EventHandler StateChanged;

        #endregion

        /// <summary>
        /// String conversion yields the same text as GetName.
        /// </summary>
        public override string ToString()
        {
            return GetName();
        }
        public void Dispose()
        {
        }

        /// <summary>
        /// A new DriveMediaInfo is built on each call; Size and Capacity hold the same value and
        /// FreeSpace is smaller, so the media appears partly used.
        /// </summary>
        public DriveMediaInfo GetMediaInfo()
        {
            DriveMediaInfo info = new DriveMediaInfo();
            info.DriveType = DriveMediaType.Media_BD_R;
            info.IsErasable = false;
            info.IsWritable = true;
            info.TypeName = "Samsung BD - R";
            info.Size = 11811160064;
            info.Capacity = 11811160064;
            info.FreeSpace = 5196910428;
            return info;
        }
    }
}
