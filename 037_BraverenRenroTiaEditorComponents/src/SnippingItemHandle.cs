/*
 * Snipping item handles: rotate, eight edge and corner points, and move.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	internal enum SnippingItemHandle
	{
		None = 0,
		Rotate,
		TopLeft,
		TopCenter,
		TopRight,
		RightCenter,
		BottomRight,
		BottomCenter,
		BottomLeft,
		LeftCenter,
		Move
	}
}
