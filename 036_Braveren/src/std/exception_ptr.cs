/*
 * A 16-byte native-layout struct with static helpers that pass pointers to
 * Module1.__ExceptionPtrCopy and Module1.__ExceptionPtrDestroy.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        private long _data;

        public static unsafe void CopyFrom(exception_ptr* target, exception_ptr* source)
        {
            // A null target makes the copy a no-op; source is not checked.
            if (target != null)
            {
                global::Module1.__ExceptionPtrCopy((void*)target, (void*)source);
            }
        }

        public static unsafe void DestroyPointer(exception_ptr* ptr)
        {
            global::Module1.__ExceptionPtrDestroy((void*)ptr);
        }
    }
}
