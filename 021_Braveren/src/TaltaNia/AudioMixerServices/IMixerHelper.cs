using System;

namespace Braveren.TaltaNia.AudioMixerServices
{
    /// <summary>
    /// The system audio mixer's master output as the import's volume control sees it.
    /// </summary>
    public interface IMixerHelper : IDisposable
    {
        /// <summary>
        /// Master volume, 0 to 1.
        /// </summary>
        double Volume { get; set; }

        bool Mute { get; set; }
    }
}
