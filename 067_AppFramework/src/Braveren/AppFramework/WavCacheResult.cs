namespace Braveren.AppFramework
{
    /// <summary>
    /// What the waveform cache hands to its target (as the buffer description): the samples and
    /// the first sample that was asked for, which may lie before or after _ws.First.
    /// </summary>
    public class WavCacheResult
    {
        public IWavSamples _ws;
        public int _FirstRequested;

        public WavCacheResult(IWavSamples ws, int firstRequested)
        {
            _ws = ws;
            _FirstRequested = firstRequested;
        }
    }
}
