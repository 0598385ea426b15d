namespace Braveren.TaltaNia
{
	/// <summary>
	/// A range of a clip's waveform samples, as the waveform generator hands it out (WavSamples).
	/// </summary>
	public interface IWavSamples
	{
	}
}
