using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The peaks of a wave file kept in memory for a wave view: per channel, the sample of
    /// greatest magnitude of every window, at a given number of peaks a second, as 16-bit PCM.
    /// </summary>
    public class WaveData : IWaveData
    {
        private class FinishedRequest : ICacheRequest
        {
            public CacheRequestState State { get { return CacheRequestState.Complete; } }
            public object AsyncState { get { return null; } }
        }

        private readonly short[] _peaks;
        private readonly int _channels;
        private readonly int _peaksPerSec;

        public WaveData(WaveStream stream, int peaksPerSec)
        {
            WaveFormat format = stream.Format;
            _channels = Math.Max(1, (int)format.nChannels);
            _peaksPerSec = Math.Max(1, Math.Min(peaksPerSec, format.nSamplesPerSec));
            int bytesPerSample = format.wBitsPerSample / 8;
            long window = Math.Max(1, format.nSamplesPerSec / _peaksPerSec);
            long peakCount = (stream.SampleCount + window - 1) / window;
            _peaks = new short[peakCount * _channels];

            byte[] buffer = new byte[(int)window * stream.BlockAlign];
            for (long p = 0; p < peakCount; p++)
            {
                int read = stream.Read(buffer, p * window, (int)window);
                int frames = read / stream.BlockAlign;
                for (int c = 0; c < _channels; c++)
                {
                    int peak = 0;
                    for (int f = 0; f < frames; f++)
                    {
                        int v = ToInt16(buffer, (f * _channels + c) * bytesPerSample, bytesPerSample);
                        if (Math.Abs(v) > Math.Abs(peak))
                            peak = v;
                    }
                    _peaks[p * _channels + c] = (short)peak;
                }
            }
        }

        /// <summary>
        /// One sample as 16 bits: 8-bit samples are unsigned, wider ones keep their top two bytes.
        /// </summary>
        private static int ToInt16(byte[] buffer, int offset, int bytesPerSample)
        {
            if (bytesPerSample == 1)
                return (buffer[offset] - 128) << 8;
            return (short)(buffer[offset + bytesPerSample - 2] | (buffer[offset + bytesPerSample - 1] << 8));
        }

        public bool GetInfo(double SamplesPerSec, out WaveFormat OutFormat, out int Bytes)
        {
            OutFormat = new WaveFormat(_peaksPerSec, 16, _channels);
            Bytes = _peaks.Length * 2;
            return true;
        }

        /// <summary>
        /// Hands the peaks from StartSample on, Samples of them, to the target at once.
        /// </summary>
        public ICacheRequest GetData(ICacheDataTarget Target, WaveFormat OutFormat, long StartSample, long Samples)
        {
            ICacheRequest request = new FinishedRequest();
            long total = _peaks.Length / _channels;
            long start = Math.Max(0, Math.Min(StartSample, total));
            long count = Math.Max(0, Math.Min(Samples, total - start));
            byte[] bytes = new byte[count * _channels * 2];
            Buffer.BlockCopy(_peaks, (int)(start * _channels * 2), bytes, 0, bytes.Length);
            if (Target != null)
                Target.Create(request, bytes, new WaveFormat(_peaksPerSec, 16, _channels));
            return request;
        }
    }
}
