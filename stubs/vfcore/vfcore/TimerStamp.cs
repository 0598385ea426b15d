// Stand-in for the native vfcore type TimerStamp, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TimerStamp
	{
	}
}
