// Stand-in for the C++/CLI glue's SmartHostHolder, the native holder of the smart-movie host, handled by pointer.
public struct SmartHostHolder
{
}
