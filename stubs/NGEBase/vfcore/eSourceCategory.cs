// Stand-in for the native vfcore eSourceCategory, which the glue casts the program's SourceCategories to and hands on.
namespace vfcore
{
	public enum eSourceCategory
	{
	}
}
