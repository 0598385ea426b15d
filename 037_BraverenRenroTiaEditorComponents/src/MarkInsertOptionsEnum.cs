/*
 * Mark-insert options, each a distinct bit (0, 4, 8, 12) for combining.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum MarkInsertOptionsEnum
	{
		None = 0,
		AlignIn = 1,
		AlignOut = 1 << 4,
		Slow = 1 << 8,
		Increase = 1 << 12
	}
}
