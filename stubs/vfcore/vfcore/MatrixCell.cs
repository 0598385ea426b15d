// Stand-in for the native vfcore type MatrixCell, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct MatrixCell
	{
	}
}
