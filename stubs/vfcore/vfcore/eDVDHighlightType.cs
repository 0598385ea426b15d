// Stand-in for the native titler's disc menu button highlight kinds, which the title commands hand to the titler.
namespace vfcore
{
	public enum eDVDHighlightType
	{
		ePortion,
		ePlus,
		eFull
	}
}
