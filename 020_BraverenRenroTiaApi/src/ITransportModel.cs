/*
 * Declares the playback transport model that drives an attached player. Player has only a getter,
 * so SetPlayer is the only way to attach one. After that, position, seeking, looping, mark in/out,
 * scrubbing and the play, pause, forward and reverse commands act on that player. Listeners hook
 * GetStartEnd to supply the range that play covers, and PlayValidation to check whether play may
 * go ahead.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using System.ComponentModel;
    using System.Windows;
    using Braveren.TaltaNia;
    using System.Windows.Input;


    public interface ITransportModel : IModel, INotifyPropertyChanged, IPlaybackSwitcherModel
    {
        void SetPlayer(IPlayer player, bool IsPlayable);

        /// <summary>
        /// Overload that also gives the position the player starts at.
        /// </summary>
        void SetPlayer(IPlayer player, bool _isp, MTime initialPos);

        void SetLoop(MTime from, MTime to);

        void Seek(MTime newPos, int seekId, bool bFirstSeek);

        MTime Position { get; set; }

        ICommand SeekCommand { get; }

        bool IsMarkInOutEnabled { get; }

        /// <summary>
        /// Write-only: the setting can be changed here but not read back.
        /// </summary>
        bool EnableMarkInOut { set; }

        MTime MarkIn { get; set; }

        MTime MarkOut { get; set; }

        MTime Duration { get; }

        bool IsPlayerAtStartPos { get; }

        bool IsPlayerAtEndPos { get; }

        bool IsScrubbing { get; set; }
        bool IsAudioScrubbing { get; set; }
        bool IsPlayable { get; set; }

        bool IsTrimMode { get; set; }

        IPlayer Player { get; }
        bool ResumeOnSeek { get; set; }
        int LoopState { get; set; }
        double FrameRate { get; }
        MTime FrameLength { get; }
        double JogShuttleSpeed { get; }
        Braveren.TaltaNia.VideoFormat VideoFormat { get; set; }
        MTime WantSeekPosition { get; }
        event TransPortGetStartEndEventHandler GetStartEnd;
        /// <summary>
        /// PlayValidationCallback takes its flag by ref, so every handler sees, and may overwrite,
        /// the value left by the handler before it.
        /// </summary>
        event PlayValidationCallback PlayValidation;
        event RoutedEventHandler DealPlay;

        MTime Range_Start { get; set; }
        MTime Range_End { get; set; }

        bool DVDMode { get; }

        bool Has3DContent { get; }

        bool MarkInState { get; set; }

        bool MarkOutState { get; set; }

        bool IsNeedMarkDuration { get; set; }

        /// <summary>
        /// Write-only: the caller installs the jump handler and cannot read it back.
        /// </summary>
        ExecuteJumpDelegate OnExecuteJump { set; }

        ICommand PlayCommand { get; }

        ICommand PauseCommand { get; }

        ICommand PlayForwardCommand { get; }

        ICommand PlayReverseCommand { get; }
    }
}
