// Stand-in for the cloud library's native IULProviderList interface: only a pointer tag; the pointer is a GC handle of the managed object that does the work.
namespace UnifiedLibrary
{
    internal struct IULProviderList
    {
    }
}
