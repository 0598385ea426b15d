// Stand-in for the native vfcore type MixerHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MixerHandle
	{
	}
}
