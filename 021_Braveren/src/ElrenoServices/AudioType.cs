namespace Braveren.TaltaNia
{
	/// <summary>
	/// None means there is no audio.
	/// </summary>
	public enum AudioType
	{
		None,
		Mono,
		Stereo,
		Surround5_1
	};
}
