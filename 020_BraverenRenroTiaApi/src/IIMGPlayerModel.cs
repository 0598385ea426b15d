using System;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{

    /// <summary>
    /// Model for the IMG title player: lifecycle, playback and inlay.
    /// </summary>
    public interface IIMGPlayerModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        /// <summary>
        /// Write-only switch that turns position monitoring on or off.
        /// </summary>
        bool IsMonitoringDisabled { set; }

        /// <summary>
        /// Play head position 
        /// </summary>
        MTime Position { get; }

        /// <summary>
        /// Start time
        /// </summary>
        MTime StartPos { get; }

        /// <summary>
        /// End position
        /// </summary>
        MTime EndPos { get; }

        /// <summary>
        /// Whether the player accepts input.
        /// </summary>
        bool CanInput { get; set; }

        /// <summary>
        /// Set Duration 
        /// </summary>
        void SetDuration(MTime NewDuration);

        #region Lifecycle

        /// <summary>
        /// Open an existing IMG player and let the player object have responsibility over any ISignal passed in
        /// </summary>
        void OpenPlayer(ID EditID, ID ViewID, ID SoloNodeID, SoloContextMode defaultMode, IMGMode Mode);

        /// <summary>
        /// Open an existing IMG player and let the player object have responsibility over any ISignal passed in
        /// </summary>
        void OpenPlayer(ID EditID, ID ViewID, ID SoloNodeID, SoloContextMode defaultMode, IMGMode Mode, MTime Start, MTime End, MTime FirstSeekTime);

        /// <summary>
        /// Closes an IMG player
        /// </summary>
        void ClosePlayer();

        /// <summary>
        /// Determines whether the player is open
        /// </summary>
        bool IsPlayerOpen { get; }

        /// <summary>
        /// Determines whether the player is opening
        /// </summary>
        bool IsPlayerOpening { get; }

        /// <summary>
        /// Raised when the player status changes.
        /// </summary>
        event PlayerStatusChangedDelegate PlayerStatusChanged;

        /// <summary>
        /// Determines whether the player is connected
        /// </summary>
        /// <returns>True if the player is connected.</returns>
        bool IsPlayerConnected();

        /// <summary>
        /// Reconnect a player after it has been disconnected by a call to DisconnetPlayer().
        /// </summary>
        void ReconnetPlayer();

        /// <summary>
        /// Disconnect the player
        /// </summary>
        void DisconnetPlayer();

        #endregion

        #region Playback

        /// <summary>
        /// Solos the given video and audio nodes; returns success.
        /// </summary>
        bool SetSolo(ID VideoNode, ID AudioNode, SoloContextMode mode);

        /// <summary>
        /// Suspends the player; pair with Resume.
        /// </summary>
        void Suspend();
        /// <summary>
        /// Undoes Suspend.
        /// </summary>
        void Resume();

        /// <summary>
        /// Determines whether the player is playing
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        ///  Play at the given rate 
        ///  (Using MTime = ZERO as start postion and MTim = END of sequence as end position)
        /// </summary>
        void Play(Double Speed);

        /// <summary>
        /// Play from the given start to the given end positions at set rate
        /// speed is the desired playback rate. 1 is normal playing, values from [0..1] are fractional speeds and 
        /// values larger than 1 correspond to faster fowarding.If the direction of the movement is a value of-1 should
        /// be parssed in the after the asbsolute value of the rate.
        /// </summary>
        void Play(MTime From, MTime To, Double Speed, Boolean Loop);

        /// <summary>
        /// Stop playing
        /// </summary>
        void Pause();

        /// <summary>
        /// Jog to the desired time
        /// </summary>
        void Seek(MTime Time);

        #endregion

        /// <summary>
        /// Whether full-screen display is on.
        /// </summary>
        bool IsFullScreen { get; set; }

        /// <summary>
        /// Switches to full-screen display.
        /// </summary>
        void ShowFullScreen();

        /// <summary>
        /// Whether the inlay is enabled.
        /// </summary>
        bool IsInlayEnabled { get; }

        /// <summary>
        /// Kind of player.
        /// </summary>
        PlayerType PlayerType { get; set; }

        /// <summary>
        /// Transport model that drives playback.
        /// </summary>
        ITransportModel TransportModel { get; set; }

        /// <summary>
        /// Enters natural-position mode.
        /// </summary>
        void SetNaturalPositionCommand();

        /// <summary>
        /// Leaves natural-position mode.
        /// </summary>
        void LeaveNaturalPositionCommand();

        /// <summary>
        /// Frame Rate of the inlay
        /// </summary>
        double FrameRate { get; }

        /// <summary>
        /// Updates the video format as a command.
        /// </summary>
        void UpdateVideoFormatCommand(VideoFormat videoFormat);

        /// <summary>
        /// Returns the video format of the inlay.
        /// </summary>
        VideoFormat GetInlayVideoFormat();

        /// <summary>
        /// Raised when the video format changes.
        /// </summary>
        event VideoFormatChangedDelegate VideoFormatChanged;

        /// <summary>
        /// Size of the inlay.
        /// </summary>
        Size InlaySize { get; }

        /// <summary>
        /// Turns simulate mode on or off.
        /// </summary>
        void SetPlayerSimulateMode(bool simulate);

        /// <summary>
        /// Write-only attributes panel link.
        /// </summary>
        IAttributesPanelModel AttributesPanelModel { set; }
        /// <summary>
        /// Underlying player model.
        /// </summary>
        IBasePlayerModel PlayerModel { get; }

        /// <summary>
        /// Raised before a point is handled.
        /// </summary>
        event PreDealPointDelegate PreDealPointEvent;
    }
}
