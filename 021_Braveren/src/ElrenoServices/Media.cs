using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Describes a block of audio samples and the mark-in and mark-out range that block covers.
    /// </summary>
    public class Wavform
    {
        public int FirstSample;
        public int SampleCount;
        public int SamplesPerSec;
        public byte BitsPerSample;
        public byte Channels;
        public MTime tMarkIn;
        public MTime tMarkOut;

        /// <summary>
        /// A Wavform whose mark-in and mark-out are unassigned, so the source's own range applies
        /// until they are set.
        /// </summary>
        public static Wavform MakeWavform()
        {
            Wavform wavform = new Wavform();
            wavform.tMarkIn = MTime.Unassigned;
            wavform.tMarkOut = MTime.Unassigned;
            return wavform;
        }
    }

    /// <summary>
    /// The first index is the channel and the second is the sample.
    /// </summary>
    public class AudioDuckingWavSample
    {
        // Accessor for sample data
        // [channel(0..Wavform.Channels - 1)][SampleIndex]
        public Byte[][] m_pSamples;
    }
}
