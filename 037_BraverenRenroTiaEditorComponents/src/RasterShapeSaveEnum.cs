/*
 * Answer to a save prompt: cancel, save, or continue without saving.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum RasterShapeSaveEnum
	{
		Cancel = 0,
		Save,
		NotSave
	}
}
