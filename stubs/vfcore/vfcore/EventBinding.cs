// Stand-in for the native vfcore type EventBinding, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct EventBinding
	{
	}
}
