/*
 * An 8-byte sequential value type marked as a native C++ class, whose ReleaseNative passes a
 * pointer to it on to Module1.mgp.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.Commands;
using System.Drawing;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
public struct CObjPath
{
    private long _value;

    [SpecialName]
    public static unsafe void ReleaseNative(CObjPath* path)
    {
        Module1.mgp(path);
    }
}
