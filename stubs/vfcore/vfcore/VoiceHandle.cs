// Stand-in for the native vfcore type VoiceHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct VoiceHandle
	{
	}
}
