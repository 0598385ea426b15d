// Stand-in for the native ATL type mq, which the C++/CLI glue only handles by pointer.
namespace ATL
{
	public struct mq
	{
	}
}
