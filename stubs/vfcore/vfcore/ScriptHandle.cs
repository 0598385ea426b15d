// Stand-in for the native vfcore type ScriptHandle, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct ScriptHandle
	{
	}
}
