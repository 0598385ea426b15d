// Stand-in for the RTFx engine's native type RTime, which the C++/CLI glue only handles by pointer.
namespace RTFxV2
{
	public struct RTime
	{
	}
}
