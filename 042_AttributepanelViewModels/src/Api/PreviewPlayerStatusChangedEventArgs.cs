using System;

namespace Api
{
    /// <summary>
    /// The preview player started or stopped; Position is its time, NaN when it has not moved.
    /// </summary>
    public class PreviewPlayerStatusChangedEventArgs : EventArgs
    {
        public PreviewPlayerStatusChangedEventArgs(bool isPlay, double position = double.NaN)
        {
            IsPlay = isPlay;
            Position = position;
        }

        public bool IsPlay { get; private set; }

        public double Position { get; private set; }
    }
}
