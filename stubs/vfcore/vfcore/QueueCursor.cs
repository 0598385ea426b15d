// Stand-in for the native vfcore type QueueCursor, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct QueueCursor
	{
	}
}
