// Stand-in for the native engine's speed kinds of a clip, which the speed proxy reads from the engine.
namespace vfcore
{
	public enum eSpeedType
	{
		SpeedFit,
		SpeedSpeed,
		SpeedDuration
	}
}
