/*
 * Wraps a native disc importer object, kept in unmanaged memory, behind a managed disposable
 * class. The constructor allocates a block with Marshal.AllocHGlobal, builds the native object in
 * place and keeps the pointer. ReleaseNativeImporter destroys that object and frees the block.
 * OpenDisc has to succeed before the per-title queries return real data: it caches the title count
 * and disc type, and each title accessor checks its index against that cached count, returning a
 * default when the index is out of range. Progress is reported through ImportProgressChanged, with
 * TitleImportEventArgs carrying the byte counters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using Braveren.TaltaNia.__Native;
using static DiscImporterNative;

namespace DiscImporter
{
    #region TitleImportEventArgs
    /// <summary>
    /// Carries the byte counters for one progress notification. FireImportProgressChangedEvent
    /// passes it as the EventArgs of ImportProgressChanged, so handlers must cast to this type to
    /// read the counters.
    /// </summary>
    public class TitleImportEventArgs : EventArgs
    {

        #region fields

        /// <summary>
        /// Total bytes read from input stream.
        /// </summary>
        public int TotalBytesRead;

        /// <summary>
        /// Total bytes written to output stream.
        /// </summary>
        public int TotalBytesWritten;

        /// <summary>
        /// Bytes read from input stream on last stage of import process
        /// </summary>
        public int BytesRead;

        /// <summary>
        /// Bytes written to output stream on last stage of import process
        /// </summary>
        public int BytesWritten;


		#endregion
		/// <summary>
		/// Initializes an instance of TitleImportEventArgs
		/// </summary>
		/// <param name="totalBytesRead">Total bytes read from input stream.</param>
		/// <param name="totalBytesWritten">Total bytes written to output stream.</param>
		/// <param name="bytesRead">Bytes read from input stream on last stage of import process</param>
		/// <param name="bytesWritten">Bytes written to output stream on last stage of import process</param>
		public TitleImportEventArgs(int totalBytesRead, int totalBytesWritten, int bytesRead, int bytesWritten)
        {
            TotalBytesRead = totalBytesRead;
            TotalBytesWritten = totalBytesWritten;
            BytesRead = bytesRead;
            BytesWritten = bytesWritten;
        }

    }
    #endregion



    public unsafe partial class DiscImporterWrapper : IDisposable
    {


        #region constructors
        public DiscImporterWrapper()
        {
            // The native constructor builds the object inside this block, and the pointer it
            // returns is the one that gets stored.
            CDiscImporter* Ptr = (CDiscImporter*)Marshal.AllocHGlobal(sizeof(CDiscImporter));
            bool constructed = false;
            CDiscImporter* importer;
            try
            {
                importer = CDiscImporter___ctor(Ptr);
                constructed = true;
            }
    
            finally
            {
                // The block is freed only when the native constructor threw, so a failed
                // construction leaves nothing allocated. On success, ownership passes to
                // _discImporter.
                if (!constructed)
                {
                    Marshal.FreeHGlobal((IntPtr)Ptr);
                }
            }
            _discImporter = importer;
			// Keeps this instance reachable until the native work above has finished.
			GC.KeepAlive(this);
		}
        #endregion
        #region methods
        /// <summary>
        /// Runs the native destructor before freeing its memory. Setting the pointer to null means
        /// a second call skips both steps.
        /// </summary>
        private void ReleaseNativeImporter()
        {
            CDiscImporter* importer = _discImporter;

            if (importer != null)
            {
                CDiscImporter___dtor(importer);
                Marshal.FreeHGlobal((IntPtr)importer);
            }
            _discImporter = null;
			GC.KeepAlive(this);
		}

        public bool IsValid {
            get
            {
                bool result = CDiscImporter_IsValid(_discImporter);
				GC.KeepAlive(this);
				return result;
            }
        }


        public bool IsDiscOpened
        {
            get
            {
                bool result = CDiscImporter_isDiscOpened(_discImporter);
				GC.KeepAlive(this);
				return result;
            }
        }


        public event EventHandler ImportProgressChanged;



        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_ImportProgressChanged(object sender, EventArgs e)
        {
            EventHandler handler = ImportProgressChanged;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Valid indexes run from 0 to TitlesCount - 1. With 3 titles, 0 to 2 give true, while 3
        /// and -1 give false. Before a successful OpenDisc the count is 0, so every index gives
        /// false.
        /// </summary>
        public bool IsTitleValid(int titleIndex)
        {
            if (titleIndex >= 0 &&
                titleIndex <= (_titlesCount-1))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
        public DiskType CheckPath(string path)
        {   
            // The path is wrapped for the native call, and the wrapper is disposed in the finally
            // block whether or not the call throws.
            Braveren.TaltaNia._UMGD umgd = new Braveren.TaltaNia._UMGD(path);
            int tmp = 0;
            try
            {
                tmp = (int)CDiscImporter_CheckPath(_discImporter, umgd);
            }
            finally
            {
                umgd.Dispose();
            }
			GC.KeepAlive(this);
			return (DiskType)tmp;
        }

        

        public bool OpenDisc(string path)
        {
            Braveren.TaltaNia._UMGD umgd = default(Braveren.TaltaNia._UMGD);
            bool opened = false;
            // The path is stored before the attempt, so it is kept even when opening fails.
            _diskPath = path;
            
            try
            {
                umgd = new Braveren.TaltaNia._UMGD(path);                
                try
                {
                    opened = CDiscImporter_OpenDisc(_discImporter, umgd);
                }
                finally
                {
                    umgd.Dispose();
                }
            }
            catch (System.Exception)
            {
                // Any exception from building the path wrapper or from the native call becomes
                // false. In that case the cached count and type stay as they were.
                return false;
            }
            if (opened == true)
            {
                // Title accessors bounds-check against this cached count rather than asking native
                // code again. The disc type is found by running CheckPath on the same path.
                _titlesCount = CDiscImporter_GetTitlesCount(_discImporter);
                _type = CheckPath(path);
            }
            else
            {
                if (opened == false)
                {
                    _titlesCount = 0;
                    _type = DiskType.Unknown;
                }
            }
			GC.KeepAlive(this);
			return opened;
        }

        
        public void StopImport() {
            // The flag is static, so setting it affects every instance.
            _abortIpmort = true;
        }

        /// <summary>
        /// An index outside 0 to TitlesCount - 1 returns 0 without calling native code.
        /// </summary>
        public double GetTitleDuration(int titleIndex)
        {
            if ((titleIndex >= 0) &&
                (titleIndex <= (_titlesCount - 1)))
            {
                double result = CDiscImporter_GetTitleDuration(_discImporter, titleIndex);
				GC.KeepAlive(this);
				return result;
            }

            return 0;
        }


        public string GetTitleVirtualFilename(int titleIndex)
        {
            if ((titleIndex >= 0) && (titleIndex <= (_titlesCount-1)))
            {
                string str;
                ushort* virtualFilename = CDiscImporter_GetTitleVirtualFilename(_discImporter, titleIndex);

                if (virtualFilename != null)
                {
                    // Reads the native UTF-16 string up to its terminating null character.
                    str = new String((char*)virtualFilename);
                    // A drive letter followed by two backslashes loses one of them. For example, a
                    // path starting with "C:" and two backslashes ends up starting with "C:" and
                    // one backslash, because Remove(2, 1) drops the character at index 2.
                    if (str.Length > 3 && str[1] == ':' && str[2] == '\\' && str[3] == '\\')
                    {
                        str = str.Remove(2, 1);
                    }
					GC.KeepAlive(this);
					return str;
                }
                else
                {
					GC.KeepAlive(this);
					return string.Empty;
                }
            }

            return string.Empty;
           
        }

        /// <summary>
        /// An index out of range returns 0 as the size.
        /// </summary>
        public long GetTitleSize(int titleIndex)
        {
            if ((titleIndex >= 0) &&
                (titleIndex <= (_titlesCount - 1)))
            {
                long result = CDiscImporter_GetTitleSize(_discImporter, titleIndex);
				GC.KeepAlive(this);
				return result;
            }

            return 0;
        }

        /// <summary>
        /// Returns a boxed DateTime that stays DateTime.MinValue unless the named file exists. When
        /// the name contains "[T", only the part before it is checked. For example, "D:\v.ts[T2]"
        /// checks "D:\v.ts" and returns that file's creation time.
        /// </summary>
        private ValueType GetFileRecordingTime(int titleIndex)
        {
            string filename;
            ValueType result = DateTime.MinValue;

            filename = GetTitleVirtualFilename(titleIndex);
            if (String.IsNullOrEmpty(filename))
                return result;

            int pos = filename.IndexOf("[T");
            if (pos == -1)
            {
                if (File.Exists(filename))
                {
                    result = File.GetCreationTime(filename);
                }
            }
            else
            {
                string fname = filename.Substring(0, pos);
                if (File.Exists(fname))
                {
                    result = File.GetCreationTime(fname);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the event args and invokes the handlers with this instance as sender. Copying the
        /// delegate to a local first means an unsubscribe between the null check and the call
        /// cannot make the call throw.
        /// </summary>
        private void FireImportProgressChangedEvent(int totalBytesRead, int totalBytesWritten, int bytesRead, int bytesWritten)
        {
            TitleImportEventArgs e = new TitleImportEventArgs(totalBytesRead, totalBytesWritten, bytesRead, bytesWritten);
            EventHandler importProgressChanged = ImportProgressChanged;
            if (importProgressChanged != null)
            {
                importProgressChanged(this, e);
            }
        }


        /// <summary>
        /// The native object is released only when disposing is true. With false, nothing is
        /// released.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNativeImporter();
            }
        }

        /// <summary>
        /// Releases the native object, then tells the runtime that finalization of this instance is
        /// not needed.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
		#endregion

		#region fields
        private string _diskPath;
        private CDiscImporter* _discImporter;
        private int _titlesCount;
        private DiskType _type;
		private static int _bufferSize = 32768;
        private static bool _abortIpmort = false;
        #endregion

        #region properties
        /// <summary>
        /// Reflects the count cached by the last OpenDisc call, which is 0 after a failed open.
        /// </summary>
        public int TitlesCount
        {
            get { return _titlesCount; }
        }
        #endregion
    }
}
