// Stand-in for the native side of NativePannerKeyFrameList: a panner's key frames, which without the engine are none.
using Braveren.TaltaNia;

partial class NativePannerKeyFrameList
{
	// No key frame gives values: the arguments stay as they are.
	public bool GetValues(MTime time, ref double dAngle, ref double dXPos, ref double dYPos, ref double dSpread, ref double dCenter, ref double dLFE, ref bool bLFEonly, ref double dFocus)
	{
		return false;
	}

	public uint GetFocus()
	{
		return 0;
	}
}
