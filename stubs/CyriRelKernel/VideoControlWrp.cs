// Stand-in for the capture driver's native VideoControlWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct VideoControlWrp
	{
		public int Handle;
	}
}
