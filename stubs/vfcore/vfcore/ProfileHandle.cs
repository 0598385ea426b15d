// Stand-in for the native vfcore type ProfileHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ProfileHandle
	{
	}
}
