// Stand-in for the Windows or C runtime type _RTL_CRITICAL_SECTION, which the C++/CLI glue only handles by pointer.
public struct _RTL_CRITICAL_SECTION
{
}
