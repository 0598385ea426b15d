// Stand-in for the native vfcore type fo, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fo
	{
	}
}
