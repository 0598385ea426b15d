/*
 * Detail levels: block is 0, simple 1, full 2, fullcontrol 3, none 4.
 */
using System.Resources;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum ViewDetail
	{
		block = 0,
		simple =1,
		full,
		fullcontrol,
		none
	}
}
