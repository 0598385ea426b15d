/*
 * Snipping aspect choices; Custom is 0 and Free is 1, followed by fixed width:height ratios.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum SnippingAspect
	{
		SnippingAspect_Custom = 0,
		SnippingAspect_Free,
		SnippingAspect_4_3,
		SnippingAspect_16_9,
		SnippingAspect_2_1,
		SnippingAspect_1_1,
		SnippingAspect_9_16
	};
}
