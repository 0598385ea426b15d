namespace Braveren.TaltaNia
{
	/// <summary>
	/// Describes the sample type, channel count and sampling rate of an audio source.
	/// </summary>
	public struct AudioSourceInfo
	{
		public AudioType SampleType;

		// Number of channels in sample
		public uint Channels;

		//Frequency at which sample is collected
		public uint SamplingRate;
	}
}
