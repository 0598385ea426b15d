// Stand-in for the native vfcore type SessionKey, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct SessionKey
	{
	}
}
