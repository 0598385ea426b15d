/*
 * Source library panel states with explicit values from 0 to 10, so each number stays fixed if
 * members move.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum PanelSourceLibraryState
	{
		None = 0,
		Video = 1,
		Photo = 2,

		ProjectBins = 3,

       //same with Render_Panel_SourceLibrary,PanelSourceLibraryState
		Enter = 4,
		Emphasis = 5,
		Exit = 6,
		Title = 7,
		Overlays = 8,
       MovieProject = 9,
		TitleMotion = 10
    };
}
