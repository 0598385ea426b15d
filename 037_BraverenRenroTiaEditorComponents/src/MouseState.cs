using System.Resources;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// The stages of one mouse gesture in order: down, move, up.
	/// </summary>
	public enum MouseState
	{
		//mouse down
		MouseDown,

		//mouse move
		MouseMove,

		//mouse up
		MouseUp
	}
}
