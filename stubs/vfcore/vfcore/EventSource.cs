// Stand-in for the native vfcore type EventSource, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct EventSource
	{
	}
}
