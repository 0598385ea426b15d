// Stand-in for the native interface pointer value (the titler's interactive interface) that 009's NativeOtPointer holds; without the engine it holds nothing.
namespace vfcore
{
	public struct AtlValueA
	{
		public long Value;
	}
}
