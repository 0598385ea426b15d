/*
 * How new paint combines with existing content: replace, add or remove.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum PaintType
	{
		Replace = 0,
		Add,
		Remove
	}
}
