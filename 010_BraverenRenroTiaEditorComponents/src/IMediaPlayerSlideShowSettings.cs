/*
 * Declares the slideshow settings a player reads: per-image display duration, looping, no-upscale,
 * and background music with its folder. Change notifications let listeners follow edits.
 */
using System;
using System.ComponentModel;

using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public interface IMediaPlayerSlideShowSettings : IPublicInterface, INotifyPropertyChanged
    {
        TimeSpan DisplayDuration { get; set; }
        bool IsLooping { get; set; }
        bool IsNoImageUpscale { get; set; }
        bool IsPlayingMusic { get; set; }
        String MusicFolder { get; set; }

    }
}
