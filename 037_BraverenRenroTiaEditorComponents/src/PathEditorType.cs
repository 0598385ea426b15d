namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Represents the path editor type
	/// </summary>
	public enum PathEditorType
	{
		/// <summary>
		/// PathEditor is used for creating a 2D-space path from a list of game coordinates
		/// </summary>
		PositionEditor,

		/// <summary>
		/// PathEditor is used for creating a 1-space path for the alpha channel of a group
		/// </summary>
		EaseEditor,
	}
}
