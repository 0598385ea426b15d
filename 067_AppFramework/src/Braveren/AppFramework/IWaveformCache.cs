namespace Braveren.AppFramework
{
    /// <summary>The cache of waveforms.</summary>
    public interface IWaveformCache : ICache
    {
    }
}
