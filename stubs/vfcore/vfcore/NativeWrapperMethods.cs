// Stand-in for the engine's exported timecode helpers.
using System;
using System.Runtime.InteropServices;

namespace vfcore
{
	public static unsafe class NativeWrapperMethods
	{
		public static uint timecodegettype(timecode* tc)
		{
			return tc->System;
		}

		public static int timecodegetactcount(timecode* tc, uint system, int flags)
		{
			return tc->Count;
		}

		public static void delete(void* p, int size)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}

		public static uint tcinfogethrs(TCINFO* info) { return info->Hours; }
		public static uint tcinfogetmn(TCINFO* info) { return info->Minutes; }
		public static uint tcinfogetsec(TCINFO* info) { return info->Seconds; }
		public static uint tcinfogetfrm(TCINFO* info) { return info->Frames; }
	}
}
