// Stand-in for the native side of UsedMediaListHandle: the cell of the engine's used-media list pointer that the handle owns.
using System.Runtime.InteropServices;

unsafe partial class UsedMediaListHandle
{
	public UsedMediaListHandle()
	{
		_t = (vfcore.CPUsedMediaList*)Marshal.AllocHGlobal(sizeof(vfcore.CPUsedMediaList));
		*_t = new vfcore.CPUsedMediaList();
	}
}
