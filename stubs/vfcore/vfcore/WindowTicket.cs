// Stand-in for the native vfcore type WindowTicket, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct WindowTicket
	{
	}
}
