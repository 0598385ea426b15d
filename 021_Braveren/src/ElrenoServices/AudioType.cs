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
		Surround5_1,
		// Sample formats some callers name; Auto leaves the choice to the engine.
		PCM,
		Float,
		Auto,
		TYPE_PCM_16BIT = PCM
	};
}
