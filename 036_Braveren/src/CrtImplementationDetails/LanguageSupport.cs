using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
    /// <summary>
    /// Native load state of the C++ module; its first word is the GCHandleSlot of the error message.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct LanguageSupport
    {
        private long _storage;
    }
}
