/*
 * Holds a native pointer and hands it to Module1.don when disposed.
 */
using System;
using System.Runtime.ExceptionServices;

namespace msclr.interop
{
    /// <summary>
    /// Owns a native buffer and frees it on disposal.
    /// </summary>
    internal class NativeBufferHandle : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void FreeBuffer()
        {
            global::Module1.don((void*)_ptr);
            // Keeps this object reachable until the native call has returned.
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Runs whether disposing is true or false.
            FreeBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
