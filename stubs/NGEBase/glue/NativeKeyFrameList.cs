// Stand-in for the native side of NativeKeyFrameList: the engine's key frame list, which without the engine holds no key frames.
using System;
using Braveren.TaltaNia;

partial class NativeKeyFrameList
{
	public int GetCount()
	{
		return 0;
	}

	public IKeyFrame GetItem(int index)
	{
		throw new ArgumentOutOfRangeException("index");
	}

	// The index of the key frame at the time; none is found in an empty list.
	public uint FindIndex(MTime time)
	{
		return uint.MaxValue;
	}
}
