// Stand-in for the cloud library's reference counting: an object handed out as a pointer is held by a GC handle until its last wrapper releases it.
using System;
using System.Runtime.InteropServices;

namespace UnifiedLibrary
{
    internal abstract class NativeObject
    {
        private GCHandle _handle;
        private int _refCount;

        internal unsafe void* Pointer
        {
            get
            {
                lock (this)
                {
                    if (!_handle.IsAllocated)
                    {
                        _handle = GCHandle.Alloc(this);
                    }
                    return (void*)GCHandle.ToIntPtr(_handle);
                }
            }
        }

        internal void AddRef()
        {
            lock (this)
            {
                _refCount++;
            }
        }

        internal void Release()
        {
            lock (this)
            {
                if (--_refCount <= 0 && _handle.IsAllocated)
                {
                    _refCount = 0;
                    _handle.Free();
                }
            }
        }

        internal static unsafe T From<T>(void* pointer) where T : NativeObject
        {
            return (pointer == null) ? null : (T)GCHandle.FromIntPtr((IntPtr)pointer).Target;
        }
    }
}
