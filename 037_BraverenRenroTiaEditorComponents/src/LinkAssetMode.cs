/*
 * None is -1, so Group becomes 0 and Shape becomes 1.
 */
using System.Resources;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum LinkAssetMode
	{
		None = -1,
		Group,
		Shape,
	}
}
