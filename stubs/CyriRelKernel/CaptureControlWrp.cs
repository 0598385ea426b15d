// Stand-in for the capture driver's native CaptureControlWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct CaptureControlWrp
	{
		public int Handle;
	}
}
