/*
 * Mask tool parameters; Smoothing is 0 and the rest follow by one.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum MaskParamter
	{
		Smoothing = 0,
		BrushRadius,
		BrushTolerance,
		DropTolerance	// Blend
	}

}
