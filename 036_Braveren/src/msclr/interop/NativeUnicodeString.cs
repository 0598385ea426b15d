/*
 * Copies a string into unmanaged memory as UTF-16 and releases it with Marshal.FreeHGlobal on
 * disposal.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    /// <summary>
    /// Copies a managed string into unmanaged memory as UTF-16 and frees it on disposal.
    /// </summary>
    internal class NativeUnicodeString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe NativeUnicodeString(ushort** _to_object, string _from_object)
        {
            // The caller's pointer refers to this allocation and is valid only until this object
            // is disposed. A null string yields IntPtr.Zero and so a null pointer.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (ushort*)_ip.ToPointer();
        }

        private void FreeString()
        {
            // Skips the free when nothing was allocated.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            FreeString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
