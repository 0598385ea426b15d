// Stand-in for the native vfcore type EmitterHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct EmitterHandle
	{
	}
}
