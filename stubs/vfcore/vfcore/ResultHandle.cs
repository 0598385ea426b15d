// Stand-in for the native vfcore type ResultHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ResultHandle
	{
	}
}
