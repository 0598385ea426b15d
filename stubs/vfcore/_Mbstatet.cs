// Stand-in for the native engine's _Mbstatet, which the C++/CLI glue only handles by pointer or passes on.
public struct _Mbstatet
{
}
