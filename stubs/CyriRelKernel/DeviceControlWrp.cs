// Stand-in for the capture driver's native DeviceControlWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct DeviceControlWrp
	{
		public int Handle;
	}
}
