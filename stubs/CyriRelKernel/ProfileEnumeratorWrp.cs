// Stand-in for the capture driver's native ProfileEnumeratorWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct ProfileEnumeratorWrp
	{
		public int Handle;
	}
}
