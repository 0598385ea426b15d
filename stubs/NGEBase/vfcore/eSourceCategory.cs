// Stand-in for the native vfcore eSourceCategory, which the glue casts the program's SourceCategories to and hands on.
namespace vfcore
{
	public enum eSourceCategory
	{
		// The kind of a real-time interface that is an effect's own editor, beyond the media kinds.
		SourceCategoryEffectEditor = 0x40000000
	}
}
