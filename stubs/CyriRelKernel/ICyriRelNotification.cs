// Stand-in for the capture driver's native notification sink; the stand-in kernel keeps the pointer only.
namespace CyriRel
{
	public struct ICyriRelNotification
	{
		public int Handle;
	}
}
