// Stand-in for the native vfcore type EffectCreator, which the C++/CLI glue only handles by pointer.
namespace vfcore
{
	public struct EffectCreator
	{
	}
}
