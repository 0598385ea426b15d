// Stand-in for the capture driver's native PreviewControlWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct PreviewControlWrp
	{
		public int Handle;
	}
}
