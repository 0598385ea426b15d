/*
 * Adapts an IWavform to the IWaveData interface. Each request is described as a Wavform: its
 * format, first sample, sample count, and the mark in and out when they are assigned. That Wavform
 * is then passed to the wrapped object. GetInfo asks the IWavform for its format at a given rate
 * and computes a byte size. GetAudioDuckingSamples tries a rate of 300 first and then 1500,
 * leaving the samples in m_pSamples.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.ElromexTools
{
    public class Wavform2Wavedata : Braveren.AppFramework.WPF.IWaveData
    {
        private IWavform _wf;
        private MTime _markIn;
        private MTime _markOut;
        public AudioDuckingWavSample m_pSamples;
        /// <summary>
        /// The marks keep their default values here, and they are copied onto requests only when
        /// IsAssigned is true.
        /// </summary>
        public Wavform2Wavedata(IWavform wf)
        {
            _wf = wf;
        }
        public Wavform2Wavedata(IWavform wf, MTime markIn, MTime makrOut)
        {
            _wf = wf;
            _markIn = markIn;
            _markOut = makrOut;
        }
        #region IWaveData Members

        public bool GetAudioDuckingSamples(out Braveren.AppFramework.WPF.WaveFormat OutFormat, long StartSample, long Samples)
        {
                       // This placeholder is replaced by GetInfo on the next call.
                       OutFormat = new Braveren.AppFramework.WPF.WaveFormat(300, 0, 0);
            int Bytes;
            GetInfo(300, out OutFormat, out Bytes);
            Wavform Wavform = Braveren.TaltaNia.Wavform.MakeWavform();
            Wavform.BitsPerSample = (byte)OutFormat.wBitsPerSample;
            Wavform.Channels = (byte)OutFormat.nChannels;
            // The long start and count are cast to int, so values above int.MaxValue do not keep
            // their meaning.
            Wavform.FirstSample = (int)StartSample;
            Wavform.SampleCount = (int)Samples;
            Wavform.SamplesPerSec = OutFormat.nSamplesPerSec;
            if (_markIn.IsAssigned)
                Wavform.tMarkIn = _markIn;
            if (_markOut.IsAssigned)
                Wavform.tMarkOut = _markOut;
            if (_wf.GetAudioDuckingSamples(Wavform, out m_pSamples))
                return true;
            // The second attempt at 1500 only changes the format fields. FirstSample, SampleCount
            // and the marks carry over from the first try.
            GetInfo(1500, out OutFormat, out Bytes);
            Wavform.BitsPerSample = (byte)OutFormat.wBitsPerSample;
            Wavform.Channels = (byte)OutFormat.nChannels;
            Wavform.SamplesPerSec = OutFormat.nSamplesPerSec;
            if (_wf.GetAudioDuckingSamples(Wavform, out m_pSamples))
                return true;

            return false;
        }

               public Braveren.AppFramework.ICacheRequest GetData(Braveren.AppFramework.ICacheDataTarget Target, Braveren.AppFramework.WPF.WaveFormat OutFormat, long StartSample, long Samples)
        {
            // Unlike the ducking path, the format here comes from the caller rather than from
            // GetInfo.
            Wavform Wavform = new Braveren.TaltaNia.Wavform();

            Wavform.BitsPerSample = (byte)OutFormat.wBitsPerSample;
            Wavform.Channels = (byte)OutFormat.nChannels;
            Wavform.FirstSample = (int)StartSample;
            Wavform.SampleCount = (int)Samples;
            Wavform.SamplesPerSec = OutFormat.nSamplesPerSec;
            if (_markIn.IsAssigned)
                Wavform.tMarkIn = _markIn;
            if (_markOut.IsAssigned)
                Wavform.tMarkOut = _markOut;
            // Asks for a partial waveform. The data is delivered to Target through the returned
            // cache request.
            return _wf.GetWav(Target, Wavform, ThumbnailRequestOptions.REQUEST_PARTIAL, null);
        }

        public bool GetInfo(double SamplesPerSec, out Braveren.AppFramework.WPF.WaveFormat OutFormat, out int Bytes)
        {
            Bytes = 0;
            OutFormat = null;
            if (_wf == null)
            {
                return false;
            }
            Wavform wf;
            // The IWavform fills in the format and sample count it would use at the requested
            // rate.
            _wf.GetWavInfo(SamplesPerSec, out wf);
            OutFormat = new Braveren.AppFramework.WPF.WaveFormat(wf.SamplesPerSec, wf.BitsPerSample, wf.Channels);
            // The integer math runs left to right. For example, 1000 samples, 16 bits and 2
            // channels give 1000*16/8*2 = 4000 bytes, and 12 bits would give 1000*12/8 = 1500 per
            // channel.
            Bytes = wf.SampleCount * wf.BitsPerSample / 8 * wf.Channels;
            return true;

        }

               public byte[] SamplesData
        {
            get
            {
                // No raw sample buffer is exposed; data comes through GetData instead.
                return null;
            }
        }

        #endregion
    }
}
