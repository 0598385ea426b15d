namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Options for question Add or Remove keyframe
	/// </summary>
	public enum PanAndZoomAskRemoveKeyframeEnum
	{
		/// <summary>
		/// Cancel is 0, so an unset answer reads as cancel.
		/// </summary>
		Cancel = 0,
		Proceed,
		Remove,
	}
}
