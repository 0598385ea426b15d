namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>   Values that represent Load Track Mask modes. </summary>
	public enum LoadTrackMaskMode
	{
		/// <summary>   Modal far not open. </summary>
		None = 0,
		/// <summary>   Mask data is written in the existing external mask track, which is highlighted in the Mask Editor. </summary>
		Override,
		/// <summary>   A new external mask track is created. </summary>
		CreateNew,
	}
}
