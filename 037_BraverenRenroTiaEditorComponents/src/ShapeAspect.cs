/*
 * Shape aspect choices, free first at 0, then fixed width:height ratios.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum ShapeAspect
	{ 
		Aspect_Free = 0,
		Aspect_16_9,
		Aspect_9_16,
		Aspect_4_3,
		Aspect_3_4,
		Aspect_1_1
	};
}
