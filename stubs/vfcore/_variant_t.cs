// Stand-in for the Windows or C runtime type _variant_t, which the C++/CLI glue only handles by pointer.
public struct _variant_t
{
}
