// Stand-in for the native engine's PolygonPoint, which the C++/CLI glue only handles by pointer or passes on.
public struct PolygonPoint
{
}
