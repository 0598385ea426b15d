/*
 * An eight-byte native-layout struct whose Destroy passes the pointer to Module1.dqb.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CPNGObject
{
    private long _data;

    public static unsafe void Destroy(CPNGObject* obj)
    {
        global::Module1.dqb(obj);
    }
}
