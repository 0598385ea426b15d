namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The levels an AudioMeter shows, one a channel or spectrum band. A new instance is set for
    /// every update, so a binding sees each change.
    /// </summary>
    public class AudioMeterLevels
    {
        private readonly double[] _levels;

        public AudioMeterLevels(params double[] levels)
        {
            _levels = levels;
        }

        public double[] Levels
        {
            get { return _levels; }
        }
    }
}
