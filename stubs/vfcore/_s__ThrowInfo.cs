// Stand-in for the Windows or C runtime type _s__ThrowInfo, which the C++/CLI glue only handles by pointer.
public struct _s__ThrowInfo
{
}
