// Stand-in for the native side of NativeTimeHandle: the engine time it holds, kept in unmanaged memory.
using System;
using System.Runtime.InteropServices;

unsafe partial class NativeTimeHandle
{
	public NativeTimeHandle(double seconds)
	{
		_t = (vfcore.mtime*)Marshal.AllocHGlobal(sizeof(vfcore.mtime));
		*_t = new vfcore.mtime(seconds);
	}
}
