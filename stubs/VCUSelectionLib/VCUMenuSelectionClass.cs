// Stands in for the VCUSelection COM library's selection of menus in the menu editor.
namespace VCUSelectionLib
{
	public class VCUMenuSelectionClass
	{
	}
}
