// Stand-in for the engine's native timecode breakdown (24 bytes, as the callers free it).
namespace vfcore
{
	public struct TCINFO
	{
		public uint Hours;
		public uint Minutes;
		public uint Seconds;
		public uint Frames;
		public uint System;
		public uint Count;
	}
}
