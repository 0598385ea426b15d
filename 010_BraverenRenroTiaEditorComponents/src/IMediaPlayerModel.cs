/*
 * Declares the contract for a media player model: capability flags, a source object with a check
 * on whether one can be handled, a position range with stepping and jumps, run/pause/stop
 * transport, playback state, volume and mute, and a display duration.
 */
using System;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public interface IMediaPlayerModel
    {
        MediaPlayerCapabilities AvailableCapabilities { get; }
        MediaPlayerCapabilities CurrentCapabilities { get; }

        object Source { get; set; }
        bool CanHandleSource(object source);

        long CurrentPosition { get; set; }
        long MinPosition { get; }
        long MaxPosition { get; }

        void StepBack();
        void StepForward();
        void GotoStart();
        void GotoEnd();

        void Run();
        void Pause();
        void Stop();

        MediaPlayerState MediaPlayerState { get; }

        double Volume { get; set; }
        bool IsMuted { get; set; }

        TimeSpan DisplayDuration { get; set; }
    }
}
