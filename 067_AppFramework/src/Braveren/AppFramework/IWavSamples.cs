namespace Braveren.AppFramework
{
    /// <summary>
    /// A range of a clip's waveform samples as the waveform cache delivers it: Count samples per
    /// channel from sample First on.
    /// </summary>
    public interface IWavSamples
    {
        byte Channels { get; }

        int First { get; }

        int Count { get; }

        /// <summary>The samples of one channel.</summary>
        byte[] GetSamples(byte Channel);
    }
}
