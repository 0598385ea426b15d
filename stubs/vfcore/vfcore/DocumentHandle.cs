// Stand-in for the native vfcore type DocumentHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct DocumentHandle
	{
	}
}
