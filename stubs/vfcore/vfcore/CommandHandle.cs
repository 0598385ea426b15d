// Stand-in for the native vfcore type CommandHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct CommandHandle
	{
	}
}
