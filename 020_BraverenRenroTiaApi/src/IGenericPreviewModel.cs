using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Preview player model covering source and timeline clips, trimming and playback control.
    /// </summary>
    public interface IGenericPreviewModel : IPreviewMediaPlayerModel, Braveren.AppFramework.WPF.IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Represents a tristate.
        /// 1. (0) - No unsaved changes in clip
        /// 2. (1) - Unsaved changes in clip (both source/timeline or playlist)
        /// </summary>
        bool IsClipDirty { get; set; }

        /// <summary>
        /// Gets/sets if we are in trim mode
        /// </summary>
        bool IsTrimMode { get; set; }

        //Source, IN - Out
        bool IsFocusedTrimPoint { get; set; }

        /// <summary>
        /// Whether a trim frame is shown while trimming.
        /// </summary>
        bool ShowTrimModeFrame { get; }
  
        /// <summary>
        /// Determines whether the clip shown has any visual elements; whether the source is video, still or image.
        /// </summary>
        bool IsVideo { get; }

        /// <summary>
        /// Whether the clip has an audio track.
        /// </summary>
        bool HasAudio { get; }

        /// <summary>
        /// Whether the player is in video mode.
        /// </summary>
        bool VideoMode { get; set; }

        /// <summary>
        /// Gets if dual mode is supported
        /// </summary>
        bool IsDualMode { get; set; }

        /// <summary>
        /// Gets the Player in this model
        /// </summary>
        IPlayer Player { get; }

        /// <summary>
        /// Gets the Clip being played
        /// </summary>
        IBaseClip Clip { get; }

        /// <summary>
        /// Whether the preview is floating.
        /// </summary>
        bool IsFloat { get; }

        /// <summary>
        /// Position the player is asked to seek to.
        /// </summary>
        double WantSeekPosition { get; }
 
        /// <summary>
        /// Audio peak values used for waveform display.
        /// </summary>
        float[] Peaks { get; }


        /// <summary>
        /// Set method to call after executing jump
        /// </summary>
        ExecuteJumpDelegate OnExecuteJump { set; }

        /// <summary>
        /// Get the Start and end points of the resource. This is usually the startpoint in the resource.
        /// </summary>
        event TransPortGetStartEndEventHandler GetStartEnd;

        /// <summary>
        /// Gets or sets the quality of playback (normal - or improved when click and hold jog position)
        /// </summary>
        PlaybackQuality PlaybackQualityMode { get; set; }

        /// <summary>
        /// Whether double-click is handled.
        /// </summary>
        bool EnableDoubleClick { get; set; }

        /// <summary>
        /// Gets or sets the video format
        /// </summary>
        VideoFormat VideoFormat { get; set; }

        /// <summary>
        /// Determines whether we want the player to simulate a real-time preview player. This
        /// makes it stop on missing frames instead of skipping ahead.
        /// </summary>
        void SetSimulateMode(eSimulateMode simulateMode);

        /// <summary>
        /// Parameter that determine which player to look at for seek monitor
        /// </summary>
        /// <param name="seekMonitor"></param>
        void SetSeekMonitor(eSeekMonitor seekMonitor);

        /// <summary>
        /// Suspends the player as part of closing.
        /// </summary>
        void SuspendClose();
        /// <summary>
        /// Suspends playback; Resume restarts it.
        /// </summary>
        void Suspend();

        /// <summary>
        /// Undoes an earlier Suspend.
        /// </summary>
        void Resume();

        /// <summary>
        /// Unload the player
        /// </summary>
        void Unload();

        /// <summary>
        /// Raised when a clip property changes.
        /// </summary>
        event ClipPropertyChangedEventHandler ClipPropertyChanged;
    }
}
