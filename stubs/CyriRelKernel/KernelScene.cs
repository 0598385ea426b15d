// Stand-in for a scene the capture driver's scene detector reports: a 24-bit picture and its time stamp.
namespace CyriRel
{
	public class KernelScene
	{
		public int Width;
		public int Height;
		public int TimeStamp;
		public byte[] Pixels;
	}
}
