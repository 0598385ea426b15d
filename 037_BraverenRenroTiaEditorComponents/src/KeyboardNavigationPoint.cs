/*
 * Keyboard navigation targets: either end, one step, or one page either way.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal enum KeyboardNavigationPoint
	{
		First,
		Last,
		Previous,
		Next,
		PreviousPage,
		NextPage
	}
}
