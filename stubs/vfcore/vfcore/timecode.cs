// Stand-in for the engine's native timecode: a frame count in a timecode system.
namespace vfcore
{
	public struct timecode
	{
		public uint System;
		public int Count;
	}
}
