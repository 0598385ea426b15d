namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// An enumeration of the currently supported audio speaker locations
	/// </summary>
	internal enum SpeakerType
	{
		/// <summary>
		/// Center is 0, then the front pair, then the rear pair, left before right.
		/// </summary>
		Center = 0,
		FrontLeft,
		FrontRight,
		RearLeft,
		RearRight
	}
}
