// Stand-in for the native side of NativeFaderKeyFrameList: a fader's key frames, which without the engine are none, so the level is the unchanged one.
using Braveren.TaltaNia;

partial class NativeFaderKeyFrameList
{
	public double GetValue(MTime time)
	{
		return 1.0;
	}

	// Without key frames every time lies on the level between keys; the time is not moved.
	public FaderKeyType GetType(ref MTime time, MTime snap)
	{
		return FaderKeyType.Value;
	}
}
