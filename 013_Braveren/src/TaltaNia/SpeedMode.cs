namespace Braveren.TaltaNia
{
	/// <summary>
	/// None is 0 and the default value, so an unset SpeedMode reads as no speed change.
	/// </summary>
	public enum SpeedMode 
	{
		None, //***DO NOT CHANGE ORDER OF ANY OF THESE
		Stretch,
		Constant,
		Keyframe,
		// The clip shows one frame for its whole length.
		Freeze,
	}
}
