/*
 * Mask shape and editing tools; None is 0, the default for an unset field.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum MaskShapeToolType
	{
		None = 0,
		Rectangle,
		Circle,
		Vector,
		Brush,
		Gradient,
		Dropper,
		Text,
		Magic,
		Import,
		Eraser,
		Freehand,
		ObjectMask,
		Face,
		Pointer
	}
}
