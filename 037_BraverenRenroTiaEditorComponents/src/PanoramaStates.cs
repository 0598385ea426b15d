namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Define the enum value for PanoraMoaPlayer PlayerState
	/// </summary>
	public enum PanoramaStates
	{
		/// <summary>
		/// The specified operation is Playing
		/// </summary>
		Playing = 0,
		/// <summary>
		/// The specified operation is Paused
		/// </summary>
		Paused = 1,
		/// <summary>
		/// The specified operation is Seeking
		/// </summary>
		Seeking = 2,
		/// <summary>
		/// The specified operation is Stopped
		/// </summary>
		Stopped = 3,
		/// <summary>
		/// The File is Closed
		/// </summary>
		Closed = 4,

	}
}
