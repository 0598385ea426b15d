// Stand-in for the native vfcore type fi, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct fi
	{
	}
}
