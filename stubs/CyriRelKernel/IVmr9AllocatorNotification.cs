// Stand-in for the native VMR-9 allocator notification interface; the stand-in kernel keeps the pointer only.
namespace CyriRel
{
	public struct IVmr9AllocatorNotification
	{
		public int Handle;
	}
}
