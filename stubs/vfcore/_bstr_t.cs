// Stand-in for the native engine's _bstr_t, which the C++/CLI glue only handles by pointer or passes on.
public struct _bstr_t
{
}
