// Stand-in for the native vfcore type TileRef, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct TileRef
	{
		public double Volume;

		public void SetVolume(double volume)
		{
			Volume = volume;
		}
	}
}
