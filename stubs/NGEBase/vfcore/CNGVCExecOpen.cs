// Stand-in for the native open-execution object that 009's NativeExecOpenHandle holds; the handle only carries its pointer.
namespace vfcore
{
	public struct CNGVCExecOpen
	{
	}
}
