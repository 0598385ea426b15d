// Stands in for the VCUSelection COM library's selection of objects in the menu editor; the stand-in editor selects nothing.
namespace VCUSelectionLib
{
	public class VCUSelectionClass
	{
		public int get_SelectionCount(uint selectionType)
		{
			return 0;
		}
	}
}
