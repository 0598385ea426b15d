// Stand-in for the capture driver's native AudioControlWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct AudioControlWrp
	{
		public int Handle;
	}
}
