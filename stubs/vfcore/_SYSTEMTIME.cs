// Stand-in for the Windows or C runtime type _SYSTEMTIME, which the C++/CLI glue only handles by pointer.
public struct _SYSTEMTIME
{
}
