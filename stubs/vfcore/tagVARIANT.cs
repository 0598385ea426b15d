// Stand-in for the Windows or C runtime type tagVARIANT, which the C++/CLI glue only handles by pointer.
public struct tagVARIANT
{
}
