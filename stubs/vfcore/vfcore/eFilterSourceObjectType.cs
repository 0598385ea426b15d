// Stand-in for the native engine's mask function kinds (graphics, keyframe, ...), which the mask commands pass on as numbers.
namespace vfcore
{
	public enum eFilterSourceObjectType
	{
	}
}
