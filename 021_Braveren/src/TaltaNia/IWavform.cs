/*
 * Reads audio waveforms: GetWavInfo fills a Wavform for a sample rate, which GetWav and
 * GetAudioDuckingSamples then take.
 */
namespace Braveren.TaltaNia
{
    using Braveren.AppFramework;

    public interface IWavform
    {
        bool GetWavInfo(double SamplesPerSec, out Wavform WavInfo);

        ICacheRequest GetWav(ICacheDataTarget target, Wavform WavInfo, ThumbnailRequestOptions options, object state);

        bool GetAudioDuckingSamples(Wavform WavProp, out AudioDuckingWavSample pSamples);
    }
}
