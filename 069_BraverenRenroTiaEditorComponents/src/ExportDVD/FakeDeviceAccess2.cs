/*
 * Second constant-answer writer: id 3, a fixed drive name, path E:\, and media info for an
 * erasable CD-RW that reports IsWritable as false. As in FakeDeviceAccess1, the operations do
 * nothing and report success, and none of the declared events are raised.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class FakeDeviceAccess2 : IExportDeviceWriter
    {
        #region IExportDeviceWriter Members

        public event EventHandler<DisplayErrorEventArgs> DisplayError;

        public bool Eject()
        {
            return true;
        }

        /// <summary>
        /// Does nothing for either value of fastErase, even though the media it reports is
        /// erasable.
        /// </summary>
        public void EraseMedia(bool fastErase)
        {
        }

        public event EventHandler<ExportEndedEventArgs> ExportEnded;

        public long GetId()
        {
            // The id 3 keeps this writer apart from FakeDeviceAccess1's id 2.
            return 3;
        }

        public string GetName()
        {
            return "Toshiba DVDBD-ROM";
        }

        public string GetPath()
        {
            return "E:\\";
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
        /// The write methods return true without using their arguments, so null or empty locations
        /// also report success.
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
        /// The fully qualified type names refer to the same types as the Braveren.TaltaNia using; a
        /// fresh object is returned on each call, with Size equal to Capacity and FreeSpace
        /// smaller.
        /// </summary>
        public Braveren.TaltaNia.DriveMediaInfo GetMediaInfo()
        {
            Braveren.TaltaNia.DriveMediaInfo info = new Braveren.TaltaNia.DriveMediaInfo();
            info.DriveType = Braveren.TaltaNia.DriveMediaType.Media_CD_RW;
            info.IsErasable = true;
            info.IsWritable = false;
            info.TypeName = "Toshiba CD - RW";
            info.Size = 5046586572;
            info.Capacity = 5046586572;
            info.FreeSpace = 1665373569;
            return info;
        }
    }
}
