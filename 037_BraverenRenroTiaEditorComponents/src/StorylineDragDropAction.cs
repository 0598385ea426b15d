/*
 * Storyline drag-and-drop kinds: none, inserting a clip or filter, or moving a clip.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	using Braveren.TaltaNia;

	internal enum StorylineDragDropAction
	{
		None,
		ClipInsert,
		FilterInsert,
		ClipMove
	}
}
