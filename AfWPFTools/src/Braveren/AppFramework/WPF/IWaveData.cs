namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Audio samples that a wave view shows.
    /// </summary>
    public interface IWaveData
    {
        bool GetInfo(double SamplesPerSec, out WaveFormat OutFormat, out int Bytes);

        /// <summary>
        /// Asks for the samples in the format; the target gets them when the request is done.
        /// </summary>
        ICacheRequest GetData(ICacheDataTarget Target, WaveFormat OutFormat, long StartSample, long Samples);
    }
}
