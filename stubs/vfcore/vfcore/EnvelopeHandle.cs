// Stand-in for the native vfcore type EnvelopeHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct EnvelopeHandle
	{
	}
}
