// Stand-in for the native VMR-9 allocator notification object; no video renderer exists here.
namespace CyriRel
{
	public struct Vmr9AllocatorNotificationWrp
	{
		public int Handle;
	}
}
