// Stand-in for the native engine's ScanningTree, which the C++/CLI glue only handles by pointer or passes on.
public struct ScanningTree
{
}
