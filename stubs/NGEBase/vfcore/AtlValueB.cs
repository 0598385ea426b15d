// Stand-in for the native interface pointer value (the effect editor's interactive interface) that 009's NativeOuPointer holds; without the engine it holds nothing.
namespace vfcore
{
	public struct AtlValueB
	{
		public long Value;
	}
}
