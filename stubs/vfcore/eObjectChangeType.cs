// Stand-in for the native engine's eObjectChangeType, which the C++/CLI glue only handles by pointer or passes on.
public enum eObjectChangeType
{
}
