/*
 * Vector color tools: none at 0, a brush, or an eraser.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum VectorColorToolType
	{
		None = 0,
		Brush,
		Eraser
	}
}
