/*
 * Align sub-options for mark insert, each a separate bit so several combine with OR.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum MarkInsertOptionsAlignSubOptionsEnum
	{
		None = 0,
		//Source In
		SourceInTrimSourceClip = 1,
		SourceInOverwriteTimeline = 1 << 8,

		//Source Out
		SourceOutTrimSourceClip = 1 << 12,
		SourceOutOverwriteTimeline = 1 << 20,

		/// <summary>
		/// The bits in use are 0, 4, 8, 12, 16 and 20, one per 4-bit group.
		/// </summary>
		IgnoreSourceOut = 1 << 4,
		IgnoreSourceIn = 1 << 16
	}
}
