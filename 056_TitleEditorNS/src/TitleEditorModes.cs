/*
 * Selects whether the shared editor works on a title or a menu.
 */
namespace TitleEditorNS {
	internal enum TitleEditorModes {
		Title = 0,
		Menu = 1,
	}
}
