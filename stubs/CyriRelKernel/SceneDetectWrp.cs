// Stand-in for the capture driver's native SceneDetectWrp: a handle to a device the stand-in kernel holds.
namespace CyriRel
{
	public struct SceneDetectWrp
	{
		public int Handle;
	}
}
