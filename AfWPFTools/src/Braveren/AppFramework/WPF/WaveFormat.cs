/*
 * Holds PCM format fields and derives the average byte rate from them: for example, 44100 samples
 * per second, 16 bits and 2 channels give 44100*2*16/8 = 176400 bytes per second.
 */
namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The format of audio samples.
    /// </summary>
    public class WaveFormat
    {
        public int nSamplesPerSec;
        public ushort wBitsPerSample;
        public ushort nChannels;
        public uint nAvgBytesPerSec;

        public WaveFormat(double samplesPerSec, int bitsPerSample, int channels)
        {
            nSamplesPerSec = (int)samplesPerSec;
            wBitsPerSample = (ushort)bitsPerSample;
            nChannels = (ushort)channels;
            nAvgBytesPerSec = (uint)(nSamplesPerSec * nChannels * wBitsPerSample / 8);
        }
    }
}
