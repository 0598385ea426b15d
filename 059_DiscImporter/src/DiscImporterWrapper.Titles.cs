using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using static DiscImporterNative;

namespace DiscImporter
{
    public unsafe partial class DiscImporterWrapper
    {
        /// <summary>
        /// The creation time of the title's file, or DateTime.MinValue when it is not known.
        /// </summary>
        public DateTime GetTitleRecordingTime(int titleIndex)
        {
            return (DateTime)GetFileRecordingTime(titleIndex);
        }

        /// <summary>
        /// DVD titles are imported as MPEG program streams; other titles keep their file's
        /// extension.
        /// </summary>
        public string GetTitleExtension(int titleIndex)
        {
            string fileName = GetTitleVirtualFilename(titleIndex);
            if (String.IsNullOrEmpty(fileName))
                return string.Empty;
            if (_type == DiskType.DVD)
                return ".mpg";
            return Path.GetExtension(fileName).ToLowerInvariant();
        }

        /// <summary>
        /// A COM IStream that reads the title's data, or null for an invalid index.
        /// </summary>
        public object GetTitleStreamObject(int titleIndex)
        {
            if (!IsTitleValid(titleIndex))
                return null;
            object stream = CDiscImporter_GetTitleStream(_discImporter, titleIndex);
            GC.KeepAlive(this);
            return stream;
        }

        /// <summary>
        /// Copies a title to a file in blocks of the buffer size, raising ImportProgressChanged
        /// after each block. StopImport ends the copy after the current block; false is returned
        /// then, and for an invalid title.
        /// </summary>
        public bool ImportTitle(int titleIndex, string outputFile)
        {
            IStream stream = GetTitleStreamObject(titleIndex) as IStream;
            if (stream == null)
                return false;
            _abortIpmort = false;
            byte[] buffer = new byte[_bufferSize];
            IntPtr pcbRead = Marshal.AllocHGlobal(sizeof(int));
            int totalRead = 0;
            try
            {
                using (FileStream output = new FileStream(outputFile, FileMode.Create))
                {
                    while (!_abortIpmort)
                    {
                        stream.Read(buffer, _bufferSize, pcbRead);
                        int read = Marshal.ReadInt32(pcbRead);
                        if (read == 0)
                            return true;
                        output.Write(buffer, 0, read);
                        totalRead += read;
                        FireImportProgressChangedEvent(totalRead, totalRead, read, read);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pcbRead);
            }
            return false;
        }
    }
}
