/*
 * Receives waveform blocks from a cache, measures the peak sample in a window of the requested
 * audio and turns that peak into a normalization gain for a TimelineMediaEditorModel. The
 * byte-array Create computes the gain and passes it to the model's EndNormalize on the dispatcher
 * of the thread that built the target. Off that thread it blocks the caller until the model has
 * handled the gain. Both Create overloads return false.
 */
using System;
using System.Linq;
using Braveren.AppFramework;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class WaveformCacheDataTarget : ICacheDataTarget
    {
        #region ICacheDataTarget Members
        
        private Dispatcher _myDispatcher;
        private TimelineMediaEditorModel _model;
        private int _NumSamples;
       
        public WaveformCacheDataTarget(TimelineMediaEditorModel model, int NumSamples)
        {
            // Captures the constructing thread's dispatcher, so the target should be created on
            // the thread that must run EndNormalize.
            _myDispatcher = Dispatcher.CurrentDispatcher;
            _model = model;
            _NumSamples = NumSamples;
        }

        public CacheItemCreationHints CreationHints
        {
            get
            {
                return 0;
            }
        }

        public bool NotifyNewRequest(ICacheRequest request)
        {
            // Every request is accepted.
            return true;
        }

        public bool Create(ICacheRequest request, byte[] buffer, object bufferDesc)
        {
            if (bufferDesc is WavCacheResult)
            {
                WavCacheResult result = bufferDesc as WavCacheResult;
                int max = 0;
                for (byte channel = 0; channel < result._ws.Channels; channel++)
                {
                    byte[] samples = result._ws.GetSamples(channel);
                    // The window starts at the requested sample relative to the block's first
                    // sample and is clamped to the block. With First 1000, Count 500, a request at
                    // 1200 and 100 samples, indices 200 to 299 are read. A request at 1600 clamps
                    // to 500 and reads nothing.
                    int first = Math.Max(0, Math.Min(result._ws.Count, result._FirstRequested - result._ws.First));
                    int last = Math.Min(result._ws.Count, first + _NumSamples);

                    for (int i = first; i < last; i++)
                    {
                        max = Math.Max(max, Math.Abs((int)samples[i]));
                    }
                    
                }

                int max_value = 64;
                double g = 0.75;
                // The gain is 0.75 for a peak of 64, falls as the peak grows past 64 and rises
                // above 0.75 below it. A peak of 128 gives about 0.64, and a peak of 0 or 1 gives
                // 0.75.
                double value = max > 1 ? g * Math.Log10(max_value) / Math.Log10(max) : g;

                // Invoke is synchronous, so off the dispatcher thread the cache caller waits until
                // EndNormalize has run.
                if (_myDispatcher.CheckAccess())
                {
                    DoAsyncNormalize(value);
                }
                else
                {
                    _myDispatcher.Invoke(DispatcherPriority.Normal, new AsyncNormalize(DoAsyncNormalize), value);
                }

            }
            // Returns false whether or not a normalization was passed on.
            return false;
        }
        /// <summary>
        /// The wave cache hands its samples as a byte array with a WavCacheResult; a raw buffer
        /// carries no waveform, so nothing is normalized.
        /// </summary>
        public bool Create(ICacheRequest request, IntPtr buffer, object bufferDesc)
        {
            return false;
        }

        public delegate void AsyncNormalize(double k);
            

        public void DoAsyncNormalize(double value)
        {
            _model.EndNormalize(value);
        }

        #endregion
    }
}
