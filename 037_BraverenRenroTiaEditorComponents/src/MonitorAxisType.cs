namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Represents the editor type that this StandardAxisPanel interacts with
	/// </summary>
	public enum MonitorAxisType
	{
		/// <summary>
		/// StandardAxisPanel is used by PathEditor, a 2D screen space path effect editor
		/// </summary>
		PathEditorType,

		/// <summary>
		/// StandardAxisPanel is used by EaseEditor, a timing effect editor
		/// </summary>
		EaseEditorType
	}
}
