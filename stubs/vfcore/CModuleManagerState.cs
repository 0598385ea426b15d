// Stand-in for the C++/CLI glue's CModuleManagerState, the native export module state, handled by pointer.
public struct CModuleManagerState
{
}
