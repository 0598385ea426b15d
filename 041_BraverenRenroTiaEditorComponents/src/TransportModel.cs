/*
 * Drives a media player from a clip editor's transport controls. It exposes WPF commands for play,
 * pause, seek, step, jump, loop, mark in/out, JKL speed and DVD remote keys, and each command
 * turns into calls on the IPlayer passed to SetPlayer. Before playing, the host can rewrite the
 * play range through GetStartEnd, veto playback through PlayValidation, or run work first through
 * DealPlay, which then defers the actual play to dispatcher idle time. Player property changes
 * arrive in OnPlayerPropertyChanged, which copies the position into the model and re-raises
 * notifications for bound views. A static flag suppresses position updates across every instance
 * while reverse playback starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.EventAggregator;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    
    /// <summary>
    /// Most state lives in private fields whose setters raise change notifications through
    /// OnPropertyChanged from the Model base, so bindings follow the commands' effects.
    /// </summary>
    public class TransportModel : Model, ITransportModel, IPlaybackSwitcherModel
    {
        // flags for MarkInOut State
        private bool _isNeedMarkDuration = false;
        /// <summary>
        /// When true, the forward, reverse and slow-play commands only toggle plain playback and
        /// leave the JKL speed steps alone.
        /// </summary>
        private bool _isTrimMode = false;
        /// <summary>
        /// Taken from the aggregator singleton in the constructor; used to receive inlay mouse
        /// events and to publish display-mode changes.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;

        #region Implementation of IModel
        /// <summary>
        /// Fixed text that identifies this model.
        /// </summary>
        public string Description
        {
            get { return "Transport Editor Model"; }
        }
        #endregion

        #region Model Commands

        /// <summary>
        /// Every command field wraps one Execute method and, for the pause and play-direction
        /// commands, a CanExecute check; all of them are built once in the constructor.
        /// </summary>
        private ModelCommand _playCmd;
        private readonly ModelCommand _stopplayCmd;
        private readonly ModelCommand _returnToZeroCmd;
        private readonly ModelCommand _skipToEndCmd;
        private readonly ModelCommand _fastForwardCmd;
        private readonly ModelCommand _rewindCmd;
        private readonly ModelCommand _loopCmd;
        private readonly ModelCommand _seekCmd;
        private readonly ModelCommand _dvdMenuCmd;
        private readonly ModelCommand _dvdReturnCmd;
        private readonly ModelCommand _dvdEnterCmd;
        private readonly ModelCommand _dvdLeftCmd;
        private readonly ModelCommand _dvdRightCmd;
        private readonly ModelCommand _dvdUpCmd;
        private readonly ModelCommand _dvdDownCmd;
        private ModelCommand _stepCmd;
        private readonly ModelCommand _jumpCmd;
        private readonly ModelCommand _dvdChaptersCmd;
        /// <summary>
        /// Combined with IsPlayable in IsMarkInOutEnabled, so marks work only when both are true.
        /// </summary>
        private bool _enableMarkInOut;
        protected readonly ModelCommand _setMarkInCommand;
        private readonly ModelCommand _setMarkOutCommand;
        private readonly ModelCommand _resetMarkInOutCommand;
        private readonly ModelCommand _resetMarkInCommand;
        private readonly ModelCommand _resetMarkOutCommand;
        /// <summary>
        /// Signed JKL step. Slow play keeps it in -3..3, fast play sets it to 4 or -4, a plain play
        /// toggle sets 1 or -1, and a reset sets 0.
        /// </summary>
        private int _currentSlowJKLSpeed;
        private readonly ModelCommand _playReverseCommand;
        private readonly ModelCommand _playForwardCommand;
        private readonly ModelCommand _pauseCommand;
        /// <summary>
        /// Slow playback rate picked from the size of the slow step: 0.125, 0.25 or 0.5.
        /// </summary>
        private double _currentSlowSpeed;
        private readonly ModelCommand _playSlowReverseCommand;
        private readonly ModelCommand _playSlowForwardCommand;
        private ModelCommand _setPlaybackDisplayModeCommand;

        #endregion

        #region Play/Pause

        /// <summary>
        /// When false, ExecuteStep turns into a one-unit jump and the mark commands are disabled.
        /// </summary>
        private bool _isPlayable = true;
        /// <summary>
        /// Signed rate handed to Player.Play. Its sign picks the direction, so the toggle and loop
        /// code reads it to choose which end to play toward.
        /// </summary>
        private double _jogShuttleSpeed = 1.0;
        /// <summary>
        /// Last frame-aligned target passed to Player.Seek, kept for display while the seek is
        /// still pending.
        /// </summary>
        private MTime _wantSeekPosition = MTime.Unassigned;
        /// <summary>
        /// Jump target held while the player is still playing; the State branch of
        /// OnPlayerPropertyChanged seeks to it once playback stops, then clears it.
        /// </summary>
        private MTime _jumpPos = MTime.Unassigned;
        /// <summary>
        /// No player is attached yet; SetPlayer must be called before the commands do anything
        /// beyond returning early.
        /// </summary>
        public TransportModel()
        {
            _playCmd = new ModelCommand(ExecuteTogglePlay, null);
            _returnToZeroCmd = new ModelCommand(ExecuteRTZ, null);
            _loopCmd = new ModelCommand(ExecuteLoop, null);
            _seekCmd = new ModelCommand(ExecuteSeek, null);
            _stepCmd = new ModelCommand(ExecuteStep, null);
            _jumpCmd = new ModelCommand(ExecuteJump, null);
            _skipToEndCmd = new ModelCommand(ExecuteSTE, null);
            _fastForwardCmd = new ModelCommand(ExecuteFastForward, null);
            _rewindCmd = new ModelCommand(ExecuteRewind, null);
            _stopplayCmd = new ModelCommand(ExecuteStopPlay, null);
            _dvdMenuCmd = new ModelCommand(ExecuteDVDMenu, null);
            _dvdReturnCmd = new ModelCommand(ExecuteDVDReturn, null);
            _dvdEnterCmd = new ModelCommand(ExecuteDVDEnter, null);
            _dvdLeftCmd = new ModelCommand(ExecuteDVDLeft, null);
            _dvdRightCmd = new ModelCommand(ExecuteDVDRight, null);
            _dvdUpCmd = new ModelCommand(ExecuteDVDUp, null);
            _dvdDownCmd = new ModelCommand(ExecuteDVDDown, null);
            _dvdChaptersCmd = new ModelCommand(ExecuteDVDChapters, null);

            // Mark In/Out
            _setMarkInCommand = new ModelCommand(ExecuteSetMarkInCommand, null);
            _setMarkOutCommand = new ModelCommand(ExecuteSetMarkOutCommand, null);
            _resetMarkInOutCommand = new ModelCommand(ExecuteResetMarkInOutCommand, null);

            _resetMarkInCommand = new ModelCommand(ExecuteResetMarkInCommand, null);
            _resetMarkOutCommand = new ModelCommand(ExecuteResetMarkOutCommand, null);
            _pauseCommand = new ModelCommand(ExecutePauseCommand, CanExecutePauseCommand);
            _playReverseCommand = new ModelCommand(ExecutePlayReverseCommand, CanExecutePlayReverseCommand);
            _playForwardCommand = new ModelCommand(ExecutePlayForwardCommand, CanExecutePlayForwardCommand);
            _playSlowReverseCommand = new ModelCommand(ExecutePlaySlowReverseCommand, CanExecutePlaySlowReverseCommand);
            _playSlowForwardCommand = new ModelCommand(ExecutePlaySlowForwardCommand, CanExecutePlaySlowForwardCommand);
            _setPlaybackDisplayModeCommand = new ModelCommand(ExecuteSetPlaybackModeCommand, null);
            

            // The aggregator is a process-wide singleton, so events published here reach every
            // subscriber in the application.
            _eventAggregator = Braveren.AppFramework.WPF.EventAggregator.EventAggregator.GetInstance();
            RemoteInlayMouseEvent evt = _eventAggregator.GetEvent<RemoteInlayMouseEvent>();
            // With ThreadOption.PublisherThread the handler runs on whatever thread publishes the
            // inlay event.
            evt.Subscribe(OnInlayMouseEvent, ThreadOption.PublisherThread, false);

            // The backing field starts false, so this assignment raises the mark-related
            // notifications once during construction.
            EnableMarkInOut = true;
            // The default mode comes from the runtime service, not the player, so it can be read
            // before any player is attached.
            UpdateDefaulPlaybackMode();
        }

        /// <summary>
        /// Detaches the player handler so the player no longer calls into this model after
        /// shutdown.
        /// </summary>
        public override bool Shutdown()
        {
            if (Player != null)
                Player.PropertyChanged -= OnPlayerPropertyChanged;
            return base.Shutdown();
        }

        /// <summary>
        /// Is Player at the end position.  For the jog/shuttle
        /// </summary>
        public bool IsPlayerAtEndPos
        {
            // Uses Player.End as the default end and lets a GetStartEnd handler narrow it. The end
            // counts as reached within two output frames, or within one FrameLength when the
            // output has no frequency. Example: at 25 Hz two frames are 0.08 s, so with an end of
            // 10 s this returns true from 9.92 s on.
            get
            {
                bool needFilter = false;
                MTime loopStart = MTime.Unassigned;
                MTime loopEnd = Player.End;
                OnGetStartEnd(ref loopStart, ref loopEnd, ref needFilter);
                // An end that is still unassigned means the end has not been reached.
                if (!loopEnd.IsAssigned) { return false; }

                // An infinite end always counts as reached.
                if (loopEnd.IsInfinity) { return true; }
                else
                {
                    if (Player.OutputSettings != null && Player.OutputSettings.OutputFrequency > 0)
                    {
                        // within 2 frames of the end
                        if (Player.Position >= loopEnd - (MTime)((1.0 / Player.OutputSettings.OutputFrequency) * 2.0))
                            return true;
                    }
                    else
                    {
                        if (Player.Position >= loopEnd - FrameLength)                        
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Is Player at the start position.  For the jog/shuttle
        /// </summary>
        public bool IsPlayerAtStartPos
        {
            // Unlike the end check, this one uses Player.Start directly and does not consult
            // GetStartEnd. It returns false with no player. Example: at 50 Hz two frames are 0.04
            // s, so with a start of 0 this is true up to 0.04 s.
            get
            {
                if (Player == null || !Player.Start.IsAssigned)
                {
                    return false;
                }
                if (Player.Start.IsInfinity) { return true; }
                else
                {
                    if (Player.OutputSettings.OutputFrequency > 0)
                    {
                        // within 2 frames of the start
                        if (Player.Position <= Player.Start + (MTime)((1.0 / Player.OutputSettings.OutputFrequency) * 2.0))
                            return true;
                    }
                    else
                    {
                        if (Player.Position <= Player.Start + FrameLength)                        
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Signed playback rate used by the toggle and loop code.
        /// </summary>
        public double JogShuttleSpeed
        {
            get { return _jogShuttleSpeed; }
            set
            {
                if (_jogShuttleSpeed != value)
                {
                    _jogShuttleSpeed = value;
                }
                // Raised even when the value is unchanged, so bindings refresh on every
                // assignment.
                OnPropertyChanged("JogShuttleSpeed");
            }
        }

        /// <summary>
        /// Starts playback in the direction of _jogShuttleSpeed. A PlayValidation veto stops it
        /// before anything changes. GetStartEnd may then adjust the bounds and the loop flag, and
        /// playback wraps around when it is already at the bound it would play toward. Finally it
        /// records JKL step 1, tells the movie editor to suspend other viewers, and calls
        /// Player.Play.
        /// </summary>
        private void _ExecuteTogglePlay()
        {
            MTime loopStart = MTime.Unassigned;
            // For a reverse rate the far bound is Player.Start, since playback runs toward it.
            MTime loopEnd = _jogShuttleSpeed > 0 ? Player.End : Player.Start;
            bool isPlayingValid = true;
            OnPlayValidation(ref isPlayingValid);
            if (!isPlayingValid)
            {
                return;
            }

            bool loopMode = false;
            OnGetStartEnd(ref loopStart, ref loopEnd, ref loopMode);
            // Pressing play at the end restarts from Player.Start, so it does not play nothing. In
            // reverse at the start, it restarts from Player.End.
            if (_jogShuttleSpeed > 0 && IsPlayerAtEndPos)
            {
                loopStart = Player.Start;
                Player.Position = Player.Start;
            }
            else if (_jogShuttleSpeed < 0 && IsPlayerAtStartPos)
            {
                loopStart = Player.End;
                Player.Position = Player.End;
            }

            _currentSlowJKLSpeed = 1;
            OnPropertyChanged("NormalPlay");
            OnPropertyChanged("JogShuttleSpeed");
            // Model is null when neither the root model nor any open editor is a movie editor; in
            // that case no viewers are suspended.
            if (Model != null)
                Model.SuspendOthersViewer();
            Player.Play(loopStart, loopEnd, _jogShuttleSpeed, loopMode);
        }

        public ICommand PlayCommand
        {
            get { return _playCmd; }
        }

        /// <summary>
        /// Pauses when the Playing flag is set and starts playback otherwise. The element that had
        /// keyboard focus before the command is focused again afterwards, so the command's work
        /// does not leave focus somewhere else.
        /// </summary>
        protected virtual void ExecuteTogglePlay(object parameter)
        {
            DependencyObject focusedEle = Keyboard.FocusedElement as DependencyObject;
            if (Player != null)
            {
                if ((Player.State & PlayerStates.Playing) != 0)
                {
                    Player.Pause();
                }
                else
                {
                    // When DealPlay has subscribers, they run synchronously first and the play is
                    // queued at ApplicationIdle priority, so it runs only after pending dispatcher
                    // work, such as layout or rendering caused by those handlers.
                    if (DealPlay != null)
                    {
                        DealPlay(this, new System.Windows.RoutedEventArgs());
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                            {
                                _ExecuteTogglePlay();
                            }));
                    }
                    else
                    {
                        _ExecuteTogglePlay();
                    }
                }
            }
            System.Windows.Input.Keyboard.Focus(focusedEle as System.Windows.IInputElement);
        }

        /// <summary>
        /// Toggles pause and play for the trim-mode reverse commands. The direction still comes
        /// from the sign of _jogShuttleSpeed. GetStartEnd is asked only for the loop flag, which is
        /// passed as both of Play's last two arguments, and all the time bounds are left
        /// unassigned.
        /// </summary>
        private void TogglePlayReverse()
        {
            if (Player != null)
            {
                if ((Player.State & PlayerStates.Playing) != 0)
                {
                    Player.Pause();
                }
                else
                {
                    MTime loopStart = MTime.Unassigned;
                    MTime loopEnd = MTime.Unassigned;
                    bool loopMode = false;
                    OnGetStartEnd(ref loopStart, ref loopEnd, ref loopMode);
                    // Records the JKL step as -1 so later slow-speed presses count from there.
                    _currentSlowJKLSpeed = -1;
                    OnPropertyChanged("NormalPlayReverse");
                    //Should ignore the position change event for the case: Playback to the end -> play revese
                    _ignorePositionChange = true;
                    Player.Play(MTime.Unassigned, MTime.Unassigned, MTime.Unassigned, _jogShuttleSpeed, loopMode, loopMode);
                }
            }
        }

        public ICommand StopPlayCommand
        {
            get { return _stopplayCmd; }
        }

        /// <summary>
        /// Besides pausing, it clears the fast-forward and rewind indicators and resets the JKL
        /// step to 0. In this model, these are the only places where those indicators return to 0.
        /// </summary>
        private void ExecuteStopPlay(object parameter)
        {
            if (Player != null)
            {
                Player.Pause();
            }

            FastForwardState = 0;
            RewindState = 0;
            ResetCurrentJKLSpeed();
        }

        public ICommand RTZCommand
        {
            get { return _returnToZeroCmd; }
        }

        /// <summary>
        /// Pauses and seeks to Player.Start. GetStartEnd is still raised so handlers are notified,
        /// but the seek target is Player.Start whatever the handler writes back.
        /// </summary>
        private void ExecuteRTZ(object parameter)
        {
            if (Player != null)
            {
                Player.Pause();
                MTime loopStart = Player.Start;
                MTime loopEnd = Player.End;
                bool loopMode = false;
                OnGetStartEnd(ref loopStart, ref loopEnd, ref loopMode);
                SeekToPos(Player.Start);
            }
            ResetCurrentJKLSpeed();
        }

        public ICommand STECommand
        {
            get { return _skipToEndCmd; }
        }

        /// <summary>
        /// Mirror of ExecuteRTZ: pauses, raises GetStartEnd, then seeks to Player.End regardless of
        /// the handler's output.
        /// </summary>
        private void ExecuteSTE(object parameter)
        {
            if (Player != null)
            {
                Player.Pause();
                MTime loopStart = Player.Start;
                MTime loopEnd = Player.End;
                bool loopMode = false;
                OnGetStartEnd(ref loopStart, ref loopEnd, ref loopMode);
                SeekToPos(Player.End);
            }
            ResetCurrentJKLSpeed();
        }

        public ICommand FastForwardCommand
        {
            get { return _fastForwardCmd; }
        }

        /// <summary>
        /// Plays forward at a fixed 5x rate without looping and lights the fast-forward indicator
        /// until ExecuteStopPlay clears it.
        /// </summary>
        private void ExecuteFastForward(object parameter)
        {
            if (Player != null)
            {
                Player.Play(MTime.Unassigned, MTime.Unassigned, 5.0, false);
                FastForwardState = 1;
            }
            ResetCurrentJKLSpeed();
        }

        public ICommand RewindCommand
        {
            get { return _rewindCmd; }
        }

        /// <summary>
        /// Plays backward at a fixed -5x rate without looping and lights the rewind indicator until
        /// ExecuteStopPlay clears it.
        /// </summary>
        private void ExecuteRewind(object parameter)
        {
            if (Player != null)
            {
                Player.Play(MTime.Unassigned, MTime.Unassigned, -5.0, false);
                RewindState = 1;
            }
            ResetCurrentJKLSpeed();
        }

        public ICommand LoopCommand
        {
            get { return _loopCmd; }
        }

        /// <summary>
        /// Toggles LoopState. Setting it to 1 makes the LoopState setter start looping between
        /// MarkIn and MarkOut through SetLoop; setting it to 0 pauses the player.
        /// </summary>
        private void ExecuteLoop(object parameter)
        {
            if (LoopState == 0)
            {
                LoopState = 1;
            }
            else
            {
                LoopState = 0;
                Player.Pause();
            }
        }

        public ICommand SeekCommand
        {
            get { return _seekCmd; }
        }

        private void ExecuteSeek(object parameter)
        {
            if (Player == null)
            {
                return;
            }
            double seekSeconds = 0.0;
            if (parameter is string)
            {
                seekSeconds = Convert.ToDouble(parameter as string);
            }
            else if (parameter is int || parameter is double)
            {
                seekSeconds = Convert.ToDouble(parameter);
            }
            else
            {
                return;
            }
            Position = new MTime(seekSeconds);
        }

        #endregion Play/Pause

        /// <summary>
        /// Set Loop Infomation
        /// </summary>
        /// <param name="from">START PTS</param>
        /// <param name="to">END PTS </param>
        public void SetLoop(MTime from, MTime to)
        {
            // Pauses first, so a PlayValidation veto leaves the player paused. GetStartEnd may
            // then rewrite the range and the filter flag, which starts true. The range is played
            // at _jogShuttleSpeed, deferred through DealPlay like the other play paths.
            if (Player == null)
                return;
            // The check below compares the whole state for equality with Playing, so a state that
            // has other flags as well, such as Playing with Loop, counts as not playing.
            PlayerStates stateBefPlay = Player.State;  //try to keep the player state consistent with player before play
            Player.Pause();
            bool isPlayingValid = true;
            OnPlayValidation(ref isPlayingValid);
            if (!isPlayingValid)
            {
                return;
            }
            bool needFilter = true;
            OnGetStartEnd(ref from, ref to, ref needFilter);
            // Seek to the start first only when the player was not exactly in the Playing state
            // and the handler kept filtering on.
            bool seekFirst = !(stateBefPlay == PlayerStates.Playing) && needFilter;
            OnPropertyChanged("NormalPlay");
            if (DealPlay != null)
            {
                DealPlay(this, new System.Windows.RoutedEventArgs());
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    // With a zero or negative rate the bounds are swapped, so playback starts at
                    // the later point and runs toward the earlier one.
                    Player.Play(_jogShuttleSpeed > 0 ? from : to, _jogShuttleSpeed > 0 ? to : from, MTime.Unassigned, _jogShuttleSpeed, seekFirst, needFilter);
                }));
            }
            else
            {
                Player.Play(_jogShuttleSpeed > 0 ? from : to, _jogShuttleSpeed > 0 ? to : from, MTime.Unassigned, _jogShuttleSpeed, seekFirst, needFilter);
            }
        }

        /// <summary>
        /// Play from by playback to stop 
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="speed"></param>
        /// <param name="Loop"></param>
        public void Play(MTime from, MTime to, double speed, bool Loop)
        {
            // Plays the given range at the given rate and passes the Loop flag as both of the last
            // two Play arguments. The call is deferred to idle time when DealPlay has subscribers.
            if (Player == null)
                return;
            if (DealPlay != null)
            {
                DealPlay(this, new System.Windows.RoutedEventArgs());
                System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(() =>
                {
                    Player.Play(from, to, MTime.Unassigned, speed, Loop, Loop);
                }));
            }
            else
            {
                Player.Play(from, to, MTime.Unassigned, speed, Loop, Loop);
            }
        }

        #region Mouse IO
        /// <summary>
        /// Unassigned range fields mean the view follows the player's own Start and End; see
        /// Range_Start and Range_End.
        /// </summary>
        private MTime _rangeStart = MTime.Unassigned;
        private MTime _rangeEnd = MTime.Unassigned;
        /// <summary>
        /// Marks stay Unassigned until set; SetPlayer clears them again for each new player.
        /// </summary>
        private MTime _markIn = MTime.Unassigned;
        private MTime _markOut = MTime.Unassigned;

        /// <summary>
        /// Maps player property names onto this model's notifications. The whole switch sits in a
        /// try with an empty catch, so an exception thrown by any handler is swallowed and never
        /// reaches the player that raised the event.
        /// </summary>
        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case "Position":
                        // While a reverse play is starting, position updates from the player are
                        // neither copied nor announced.
                        if (!_ignorePositionChange)
                        {
                            _position = (sender as IPlayer).Position;
                            OnPropertyChanged("Position");
                            OnPropertyChanged("IsPlayerAtEndPos");
                        }
                        break;
                    case "End":
                        OnPropertyChanged("IsPlayerAtEndPos");
                        // Range_End follows the player's End only while no user range end is set,
                        // so only then do the range and Duration need to be re-announced.
                        if (MTime.Unassigned == _rangeEnd)
                        {
                            OnPropertyChanged("Range_End");
                            OnPropertyChanged("Duration");
                        }
                        break;
                    case "Start":
                        // Same rule as End: Range_Start follows the player only while no user
                        // range start is set.
                        if (MTime.Unassigned == _rangeStart)
                        {
                            OnPropertyChanged("Range_Start");
                            OnPropertyChanged("Duration");
                        }
                        break;
                    case "State":
                        // On leaving the Playing state: clear LoopState unless the player is still
                        // in Loop, run any deferred jump, and raise Pause when the stop came with
                        // Seeking, HighLatency or Judder.
                        if (((sender as IPlayer).State & PlayerStates.Playing) == 0)
                        {
                            if (((sender as IPlayer).State & PlayerStates.Loop) == 0)
                            {
                                LoopState = 0;
                            }
                            // Seeks to the jump target stored by ExecuteJump now that playback has
                            // stopped, then clears it so the jump runs only once.
                            if (_jumpPos.IsAssigned)
                            {
                                SeekToPos(_jumpPos);
                                _jumpPos = MTime.Unassigned;
                            }

                            if (((sender as IPlayer).State & (PlayerStates.Seeking | PlayerStates.HighLatency | PlayerStates.Judder)) != 0)
                            {
                                OnPropertyChanged("Pause");
                            }
                        }
                        else if (((sender as IPlayer).State & PlayerStates.Playing) != 0)
                        { 
                            // The player has started playing, so position updates suppressed by
                            // TogglePlayReverse are accepted again.
                            _ignorePositionChange = false;
                        }
                        break;
                    case "Peaks":
                        OnPropertyChanged("Peaks");
                        break;
                    case "PeaksFA":
                        OnPropertyChanged("PeaksFA");
                        break;
                    case "OutputSettings":
                        OnPropertyChanged("LastFramePos");
                        OnPropertyChanged("FrameLength");
                        OnPropertyChanged("FrameRate");
                        break;
                    case "IsAssetLoaded":
                        OnAssetLoadedOrPlayerLoaded(true);
                        break;
                    case "JobID":
                        // A new job ID can mean new content, so the 3D flag is queried again.
                        Has3DContent = (Player as IPlayer).Has3DContent();
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        private bool _has3DContent;
        /// <summary>
        /// Raised only on a real change.
        /// </summary>
        public bool Has3DContent
        {
            get
            {
                return _has3DContent;
            }
            set
            {
                if (_has3DContent != value)
                {
                    _has3DContent = value;
                    OnPropertyChanged("Has3DContent");
                }
            }
        }

        /// <summary>
        /// The user view start position. If not set by the user, returns default start value.
        /// </summary>
        public MTime Range_Start
        {
            // Falls back to Player.Start while no user start is set. With no player and no user
            // start it returns Unassigned.
            get
            {
                if (MTime.Unassigned == _rangeStart && Player != null)
                    return Player.Start;
                return _rangeStart;
            }
            set
            {
                if (_rangeStart != value)
                {
                    _rangeStart = value;
                    OnPropertyChanged("Range_Start");
                    OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// The user view end position. If not set by user, returns default end value.
        /// </summary>
        public MTime Range_End
        {
            get
            {
                // With no player and no user end, a 1-second end is returned. Unlike Range_Start,
                // it never returns Unassigned in that case.
                if (MTime.Unassigned == _rangeEnd && Player == null)
                    return new MTime(1.0);
                if (MTime.Unassigned == _rangeEnd && Player != null)
                    return Player.End;
                return _rangeEnd;
            }
            set
            {
                if (_rangeEnd != value)
                {
                    _rangeEnd = value;
                    OnPropertyChanged("Range_End");
                    OnPropertyChanged("Duration");
                }
            }
        }

        /// <summary>
        /// Announces OnSeek first, aligns the target to FrameLength when one is known, and passes
        /// the audio-scrubbing flag to the player. _position is not changed here; it follows the
        /// player's Position notifications or the Position setter.
        /// </summary>
        public void Seek(MTime newPos, int seekId, bool bFirstSeek)
        {
            if (Player == null)
            {
                return;
            }
            OnPropertyChanged("OnSeek");
            MTime pos = FrameLength > 0 ? newPos.Align(FrameLength) : newPos;

            if (Player != null)
                Player.Seek(pos, IsAudioScrubbing, seekId, bFirstSeek);
            WantSeekPosition = pos;
        }

        /// <summary>
        /// for slider offset in SeekCommand
        /// </summary>
        private void SeekToPos(MTime newPos)
        {
            // Plain internal seek, always with ID 0 and not marked as a first seek.
            Seek(newPos,0,false);
        }

        #endregion

        #region step & jump cmds

        public ICommand StepCommand
        {
            get { return _stepCmd; }
        }

        /// <summary>
        /// The parameter is a frame count. Strings, ints and doubles are converted with
        /// Convert.ToInt32, so a double rounds half to even (2.5 becomes 2), and other types give
        /// 0. When playable, it pauses, moves by whole frames, clamps the result to the view range,
        /// seeks, and resumes if ResumeOnSeek is set. Otherwise only the sign is used, as a
        /// one-unit jump.
        /// </summary>
        protected virtual void ExecuteStep(object parameter)
        {
            if (Player == null)
            {
                return;
            }
            int stepAmount = 0;
            if (parameter is string)
            {
                stepAmount = Convert.ToInt32(parameter as string);
            }
            else if (parameter is int || parameter is double)
            {
                stepAmount = Convert.ToInt32(parameter);
            }

            if (IsPlayable)
            {
                if (Player != null)
                {
                    Player.Pause();
                    MTime start = Player.Start;
                    MTime end = Player.End;
                    bool needFilter = false;
                    OnGetStartEnd(ref start, ref end, ref needFilter);
                    MTime newPos;
                    if (FrameLength > 0)
                    {
                        // Example: a step of 3 with 0.04 s frames gives an offset of 0.12 s.
                        MTime offset = new MTime(stepAmount * FrameLength.Seconds);
                        newPos = Player.Position + offset;

                    }
                    else
                    {
                        // With no known frame length, the offset is built from the raw step count
                        // instead of frames.
                        newPos = Player.Position + new MTime(stepAmount);
                    }

                    // Clamping to the view range keeps a step from going past the user's range or
                    // the player bounds.
                    if (newPos < Range_Start)
                    {
                        newPos = Range_Start;
                    }
                    else if (newPos > Range_End)
                    {
                        newPos = Range_End;
                    }
                    SeekToPos(newPos);
                    // ResumeOnSeek makes a step while playing continue playback from the new
                    // frame.
                    if (ResumeOnSeek)
                    {
                        Player.Play();
                    }

                }
            }
            else
            {
                // Reduces the step to its sign, which in ExecuteJump means the nearest mark or
                // bound in that direction.
                if (stepAmount > 0)
                {
                    stepAmount = 1;
                }
                else if (stepAmount < 0)
                {
                    stepAmount = -1;
                }
                if (stepAmount != 0)
                {
                    ExecuteJump(stepAmount);
                }
            }
        }

        /// <summary>
        /// Hook that gets the first chance at every jump: when it returns true, the built-in jump
        /// logic is skipped. Only derived classes can read it.
        /// </summary>
        public ExecuteJumpDelegate OnExecuteJump
        {
            protected get;
            set;
        }

        public ICommand JumpCommand
        {
            get { return _jumpCmd; }
        }

        /// <summary>
        /// Jump codes: 1 and 2 (or -1 and -2) go to the nearest mark or bound in that direction, 3
        /// and -3 go to MarkOut and MarkIn, 4 and -4 go to the player end and start, and any other
        /// code does nothing. While playing, the player is paused and the target waits in _jumpPos
        /// until the State change arrives.
        /// </summary>
        public virtual void ExecuteJump(object parameter)
        {
            int jumpDir = 0;
            MTime pos = MTime.Unassigned;

            if (parameter is string)
            {
                jumpDir = Convert.ToInt32((string)parameter);
            }
            else if (parameter is int || parameter is double)
            {
                jumpDir = Convert.ToInt32(parameter);
            }
            if (OnExecuteJump != null && OnExecuteJump(jumpDir))
            {
                return;
            }
            if (Player == null)
                return;

            switch (jumpDir)
            {
                case 0: break;
                case -1:
                case 1:
                case 2:
                case -2:
                    #region -1 or 1
                    {
                        if (Player != null)
                        {
                            if (jumpDir < 0)
                            {
                                // A mark within one frame of the position counts as already
                                // reached, so repeated presses move on to the next target.
                                // Example: at 10.00 s with MarkOut 9.98 and 0.04 s frames, 10.02
                                // is not below 10.00, so MarkIn is tried next.
                                if (MarkOut + FrameLength < Position)
                                {
                                    pos = MarkOut;
                                }
                                else if (MarkIn + FrameLength < Position)
                                {
                                    pos = MarkIn;
                                }
                                else
                                {
                                    pos = Player.Start;
                                }
                            }
                            else
                            {
                                // Forward mirror: a mark more than one frame ahead is the target,
                                // then the other mark, then Player.End.
                                if (MarkIn - FrameLength > Position)
                                {
                                    pos = MarkIn;
                                }
                                else if (MarkOut - FrameLength > Position)
                                {
                                    pos = MarkOut;
                                }
                                else
                                {
                                    pos = Player.End;
                                }
                            }

                            // Seeking while playing would be overridden by playback, so the target
                            // is stored and the seek runs from the State notification.
                            if ((Player.State & PlayerStates.Playing) != 0)
                            {
                                PausePlayer();
                                _jumpPos = pos;
                            }
                            else
                            {
                                SeekToPos(pos);
                            }
                        }
                        break;
                    }
                #endregion
                case -3:
                case 3:
                    #region -3 or 3
                    {
                        if (Player != null)
                        {
                            if (jumpDir < 0)
                            {
                                // Goes straight to the matching mark, with no check against the
                                // current position.
                                pos = MarkIn;
                            }
                            else
                            {
                                pos = MarkOut;
                            }

                            if ((Player.State & PlayerStates.Playing) != 0)
                            {
                                PausePlayer();
                                _jumpPos = pos;
                            }
                            else
                            {
                                SeekToPos(pos);
                            }
                        }
                        break;
                    }
                #endregion
                case -4:
                case 4:
                    #region -4 or 4
                    {
                        if (Player != null)
                        {
                            if (jumpDir < 0)
                            {
                                // Goes straight to the player's start or end.
                                pos = Player.Start;
                            }
                            else
                            {
                                pos = Player.End;
                            }

                            if ((Player.State & PlayerStates.Playing) != 0)
                            {
                                PausePlayer();
                                _jumpPos = pos;
                            }
                            else
                            {
                                SeekToPos(pos);
                            }
                        }
                        break;
                    }
                    #endregion
            }
        }

        #endregion step

        #region DVD Functions

        public ICommand DVDMenuCommand
        {
            get { return _dvdMenuCmd; }
        }

        private void ExecuteDVDMenu(object parameter)
        {
            // Each DVD navigation command forwards one remote-control code to the player.
            Player.RemoteControl(eRCCmd.RCC_MainMenu);
        }

        public ICommand DVDReturnCommand
        {
            get { return _dvdReturnCmd; }
        }

        private void ExecuteDVDReturn(object parameter)
        {
            Player.RemoteControl(eRCCmd.RCC_Back);
        }

        public ICommand DVDEnterCommand
        {
            get { return _dvdEnterCmd; }
        }

        private void ExecuteDVDEnter(object parameter)
        {
            Player.RemoteControl(eRCCmd.RCC_OK);
        }

        public ICommand DVDLeftCommand
        {
            get { return _dvdLeftCmd; }
        }

        private void ExecuteDVDLeft(object parameter)
        {
            Player.RemoteControl(eRCCmd.RCC_Left);
        }

        public ICommand DVDRightCommand
        {
            get { return _dvdRightCmd; }
        }

        private void ExecuteDVDRight(object parameter)
        {
            Player.RemoteControl(eRCCmd.RCC_Right);
        }

        public ICommand DVDUpCommand
        {
            get { return _dvdUpCmd; }
        }

        private void ExecuteDVDUp(object parameter)
        {
            Player.RemoteControl(eRCCmd.RCC_Up);
        }

        public ICommand DVDDownCommand
        {
            get { return _dvdDownCmd; }
        }

        private void ExecuteDVDDown(object parameter)
        {
            Player.RemoteControl(eRCCmd.RCC_Down);
        }

        public ICommand DVDChaptersCommand
        {
            get { return _dvdChaptersCmd; }
        }

        /// <summary>
        /// 1 sends the next-chapter code and -1 the previous-chapter code; other values do nothing.
        /// A null parameter converts to 0 and is ignored.
        /// </summary>
        public void ExecuteDVDChapters(object parameter)
        {
            if (Player == null)
                return;
            int jumpType = Convert.ToInt32(parameter);
            if (jumpType == 1)
            {
                Player.RemoteControl(eRCCmd.RCC_Next);
            }
            if (jumpType == -1)
            {
                Player.RemoteControl(eRCCmd.RCC_Prev);
            }
        }

        #endregion DVD
        #region Util
        /// <summary>
        /// Pauses the player and then raises GetStartEnd with the player bounds so handlers are
        /// notified of the stop.
        /// </summary>
        private void PausePlayer()
        {
            if (Player != null)
            {
                Player.Pause();
                MTime start = Player.Start;
                MTime end = Player.End;
                bool needFilter = false;
                OnGetStartEnd(ref start, ref end, ref needFilter);
            }
        }

        /// <summary>
        /// Reads the runtime's default viewing mode. Nothing changes when no IRuntime service is
        /// registered. Called at construction and on each Player assignment.
        /// </summary>
        private void UpdateDefaulPlaybackMode()
        {
            IRuntime runtime = PublicInterface.Get(typeof(IRuntime)) as IRuntime;
            if (runtime != null)
            {
                DefaultPlaybackMode = runtime.DefaultViewingMode;
            }
        }

        #endregion Util
        #region mark in/out Functions
        public bool IsMarkInOutEnabled
        {
            // Both the enable flag and IsPlayable must be true.
            get { return _enableMarkInOut && IsPlayable; }
        }

        /// <summary>
        /// Write-only. MarkInState and MarkOutState read this flag, so they are re-announced along
        /// with it.
        /// </summary>
        public bool EnableMarkInOut
        {
            set
            {
                if (_enableMarkInOut != value)
                {
                    _enableMarkInOut = value;
                    OnPropertyChanged("IsMarkInOutEnabled");
                    OnPropertyChanged("MarkInState");
                    OnPropertyChanged("MarkOutState");
                }
            }
        }

        public ICommand SetMarkInCommand
        {
            get { return _setMarkInCommand; }
        }

        /// <summary>
        /// Places MarkIn at the current position, but no later than one frame before Player.End.
        /// MarkOut is pushed out first when needed, so at least one frame remains between the two
        /// marks. Example: End 10, 0.04 s frames, position 9.99, MarkOut 9.5 gives newPosition
        /// 9.96, MarkOut 10.00 and MarkIn 9.96.
        /// </summary>
        protected virtual void ExecuteSetMarkInCommand(object parameter)
        {
            if (!IsMarkInOutEnabled || Player == null)
            {
                return;
            }

            MTime newPosition = (MTime)(Math.Min(Position, Player.End - FrameLength));
            // MarkOut must move before MarkIn is set, because the MarkIn setter clamps to the
            // current MarkOut.
            if (MarkOut < (newPosition + FrameLength))
            {
                MarkOut = newPosition + FrameLength;
            }
            MarkIn = newPosition;
            MarkInState = true;
            OnPropertyChanged("SetMarkIn");
        }

        public ICommand SetMarkOutCommand
        {
            get { return _setMarkOutCommand; }
        }

        protected virtual void ExecuteSetMarkOutCommand(object parameter)
        {
            if (!IsMarkInOutEnabled || Player == null)
            {
                return;
            }

            // Mirror of set-in: MarkOut is at least one frame after Player.Start, and MarkIn is
            // pulled back first so one frame stays between them. Example: Start 0, 0.04 s frames,
            // position 0.01, MarkIn 0.5 gives MarkOut 0.04 and MarkIn 0.00.
            MTime newPosition = (MTime)(Math.Max(Position, Player.Start + FrameLength));
            if (MarkIn > (newPosition - FrameLength))
            {
                MarkIn = newPosition - FrameLength;
            }
            MarkOut = newPosition;

            MarkOutState = true;
            OnPropertyChanged("SetMarkOut");
        }

        public ICommand ResetMarkInOutCommand
        {
            get { return _resetMarkInOutCommand; }
        }

        /// <summary>
        /// Puts both marks back on the player bounds and clears both set indicators.
        /// </summary>
        protected virtual void ExecuteResetMarkInOutCommand(object parameter)
        {
            if (!IsMarkInOutEnabled || Player == null)
            {
                return;
            }

            MarkIn = Player.Start;
            MarkOut = Player.End;
            MarkInState = false;
            MarkOutState = false;
            OnPropertyChanged("SetMarkInOut");
        }

        public ICommand ResetMarkInCommand
        {
            get { return _resetMarkInCommand; }
        }

        /// <summary>
        /// Puts MarkIn back on Player.Start and clears its indicator.
        /// </summary>
        protected virtual void ExecuteResetMarkInCommand(object parameter)
        {
            if (!IsMarkInOutEnabled || Player == null)
            {
                return;
            }

            MarkIn = Player.Start;
            MarkInState = false;
            OnPropertyChanged("SetMarkIn");
        }

        public ICommand ResetMarkOutCommand
        {
            get { return _resetMarkOutCommand; }
        }

        /// <summary>
        /// Puts MarkOut back on Player.End and clears its indicator.
        /// </summary>
        protected virtual void ExecuteResetMarkOutCommand(object parameter)
        {
            if (!IsMarkInOutEnabled || Player == null)
            {
                return;
            }

            MarkOut = Player.End;
            MarkOutState = false;
            OnPropertyChanged("SetMarkOut");
        }

        #endregion

        #region Play Forward/Reverse/Pause
        /// <summary>
        /// Sets the JKL step to the given value; the default of 0 means no JKL motion.
        /// </summary>
        public void ResetCurrentJKLSpeed(int speed = 0)
        {
            if (speed != 0)
                _currentSlowJKLSpeed = speed;
            else
                _currentSlowJKLSpeed = 0;
        }

        /// <summary>
        /// Handles fast J/L presses. When the player is not playing, the step is reset first. A
        /// FastForwardSpeed or FastBackwardSpeed notification, or its _DoubleClick variant, is
        /// raised for listeners. The step is then set to 4 or -4 from the sign of JogShuttleSpeed
        /// as read after that notification, or to 0 when the speed is 0.
        /// </summary>
        private void SetCurrentJKLSpeed(bool direction, bool isDoubleClick = false)
        {
            if (Player != null)
            {
                //reset
                if ((Player.State & PlayerStates.Playing) == 0)
                    ResetCurrentJKLSpeed();
                if (direction)
                {
                    OnPropertyChanged(isDoubleClick ? "FastForwardSpeed_DoubleClick" : "FastForwardSpeed");
                }
                else
                {
                    OnPropertyChanged(isDoubleClick ? "FastBackwardSpeed_DoubleClick" : "FastBackwardSpeed");
                }
                if (JogShuttleSpeed > 0)
                    _currentSlowJKLSpeed = 4;
                else if (JogShuttleSpeed < 0)
                    _currentSlowJKLSpeed = -4;
                else
                    _currentSlowJKLSpeed = 0;
            }
        }

        public ICommand PlayReverseCommand
        {
            get { return _playReverseCommand; }
        }

        /// <summary>
        /// In trim mode this toggles play. With K held, a "KeepPress" parameter asks for half-speed
        /// backward and anything else steps back one frame. Otherwise it starts fast backward, and
        /// a "DoublePress" parameter selects the double-click variant.
        /// </summary>
        protected virtual void ExecutePlayReverseCommand(object parameter)
        {
            string paramStr = string.Empty;
            if (parameter != null)
                paramStr = parameter.ToString();
            
            if (IsTrimMode)
            {
                TogglePlayReverse();
            }
            else if (Keyboard.IsKeyDown(Key.K))
            {
                if(paramStr == "KeepPress")
                {
                    OnPropertyChanged("FastBackwardHalfSpeed");
                }
                else
                {
                    ExecuteStep(-1);
                }                
            }
            else
            {
                SetCurrentJKLSpeed(false, paramStr == "DoublePress");
            }
        }

        /// <summary>
        /// The transport is allowed when no IPixieHandler is registered; otherwise the
        /// TransportCtlAllowed feature decides. The other CanExecute methods below use the same
        /// rule.
        /// </summary>
        private bool CanExecutePlayReverseCommand(object parameter)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            return pixieHandler == null ? true : pixieHandler.IsFeatureEnabled(PixieFeatureenum.TransportCtlAllowed);
        }

        public ICommand PlayForwardCommand
        {
            get { return _playForwardCommand; }
        }

        /// <summary>
        /// Forward mirror of the reverse command, except that trim mode goes through
        /// ExecuteTogglePlay, which also pauses when already playing.
        /// </summary>
        protected virtual void ExecutePlayForwardCommand(object parameter)
        {
            string paramStr = string.Empty;
            if (parameter != null)
                paramStr = parameter.ToString();

            if (IsTrimMode)
            {
                ExecuteTogglePlay(parameter);
            }
            else if (Keyboard.IsKeyDown(Key.K))
            {
                if (paramStr == "KeepPress")
                {
                    OnPropertyChanged("FastForwardHalfSpeed");
                }
                else
                {
                    ExecuteStep(1);
                }
            }
            else
            {
                SetCurrentJKLSpeed(true, paramStr == "DoublePress");
            }
        }

        private bool CanExecutePlayForwardCommand(object parameter)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            return pixieHandler == null ? true : pixieHandler.IsFeatureEnabled(PixieFeatureenum.TransportCtlAllowed);
        }

        public ICommand PauseCommand
        {
            get { return _pauseCommand; }
        }

        /// <summary>
        /// Pauses and resets the JKL step to 0.
        /// </summary>
        private void ExecutePauseCommand(object parameter)
        {
            if (Player != null)
            {
                Player.Pause();
                ResetCurrentJKLSpeed();
            }
        }

        private bool CanExecutePauseCommand(object parameter)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            return pixieHandler == null ? true : pixieHandler.IsFeatureEnabled(PixieFeatureenum.TransportCtlAllowed);
        }
        #endregion

        #region Slow Play Forward/Reverse
        /// <summary>
        /// Cleared when slow play starts; only set back through the public property.
        /// </summary>
        private bool _needResetJKLSpeed = true;
        public bool NeedResetJKLSpeed { set { _needResetJKLSpeed = value; } get { return _needResetJKLSpeed; } }
        /// <summary>
        /// Moves the slow step by one in the given direction, clamped to -3..3, counting from 0
        /// when the player is not playing. Reaching 0 pauses. Any other step sets the slow rate and
        /// raises SlowForwardSpeed or SlowBackwardSpeed. Example: from fast step 4, a forward press
        /// gives 5, clamped to 3, so the rate is 0.5.
        /// </summary>
        private void SetCurrentSlowJKLSpeed(bool direction)
        {
            if (Player != null)
            {
                //reset
                if ((Player.State & PlayerStates.Playing) == 0)
                    ResetCurrentJKLSpeed();
                int _oldSlowJKLSpeed = _currentSlowJKLSpeed;
                int newSpeed = _currentSlowJKLSpeed;
                if (direction)
                {
                    newSpeed += 1;
                    if (newSpeed > 3)
                        newSpeed = 3;
                }
                else
                {
                    newSpeed -= 1;
                    if (newSpeed < -3)
                        newSpeed = -3;
                }

                // Pressing again at the clamp limit changes nothing, so no notification is
                // repeated.
                if (_oldSlowJKLSpeed != newSpeed)
                {
                    if (newSpeed == 0)
                        Player.Pause();
                    else
                    {
                        int absSpeed = newSpeed < 0 ? -newSpeed : newSpeed;
                        // The size of the step picks the rate: 1 gives 0.125, 2 gives 0.25, and 3
                        // gives 0.5.
                        _currentSlowSpeed = absSpeed > 2 ? 0.5 : absSpeed == 1 ? 0.125 : 0.25;
                        NeedResetJKLSpeed = false;
                        if (newSpeed < 0)
                        {
                            OnPropertyChanged("SlowBackwardSpeed");
                        }
                        else
                        {
                            OnPropertyChanged("SlowForwardSpeed");
                        }
                    }
                    _currentSlowJKLSpeed = newSpeed;
                }
            }
        }

        /// <summary>
        /// The setter raises no notification, so bindings learn of changes only through the
        /// SlowForwardSpeed or SlowBackwardSpeed events.
        /// </summary>
        public double CurrentSlowSpeed
        {
            get { return _currentSlowSpeed; }
            set
            {
                if (_currentSlowSpeed != value)
                {
                    _currentSlowSpeed = value;
                }
            }
        }


        public ICommand PlaySlowReverseCommand
        {
            get { return _playSlowReverseCommand; }
        }

        /// <summary>
        /// Trim mode toggles play instead of stepping the slow speed.
        /// </summary>
        private void ExecutePlaySlowReverseCommand(object parameter)
        {
            if (IsTrimMode)
            {
                TogglePlayReverse();
            }
            else
            {
                SetCurrentSlowJKLSpeed(false);
            }
        }

        private bool CanExecutePlaySlowReverseCommand(object parameter)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            return pixieHandler == null ? true : pixieHandler.IsFeatureEnabled(PixieFeatureenum.TransportCtlAllowed);
        }

        public ICommand PlaySlowForwardCommand
        {
            get { return _playSlowForwardCommand; }
        }

        /// <summary>
        /// Trim mode toggles play through ExecuteTogglePlay instead of stepping the slow speed.
        /// </summary>
        private void ExecutePlaySlowForwardCommand(object parameter)
        {
            if (IsTrimMode)
            {
                ExecuteTogglePlay(parameter);
            }
            else
            {
                SetCurrentSlowJKLSpeed(true);
            }
        }

        private bool CanExecutePlaySlowForwardCommand(object parameter)
        {
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            return pixieHandler == null ? true : pixieHandler.IsFeatureEnabled(PixieFeatureenum.TransportCtlAllowed);
        }
        #endregion

        #region Misc Properties

        /// <summary>
        /// Prefers the root model when it is a movie editor. Otherwise it returns the first open
        /// editor on the desktop that is one, or null when none is found.
        /// </summary>
        public IMovieEditorModel Model
        {
            get
            {
                if (FindRootModel() is IMovieEditorModel)
                {
                    return FindRootModel() as IMovieEditorModel;
                }

                IDesktop desktop = PublicInterface.Get<IDesktop>();
                if (desktop != null)
                {
                    IEnumerable<IEditorModel> openEditors = desktop.GetOpenEditors();
                    foreach (var item in openEditors)
                    {
                        if (item is IMovieEditorModel)
                        {
                            IMovieEditorModel model = item as IMovieEditorModel;
                            return model;
                        }
                    }
                }
                return null;
            }
        }

        private VideoFormat _videoFormat;
        /// <summary>
        /// Setting the format re-announces FrameLength and FrameRate, which derive from it.
        /// </summary>
        public VideoFormat VideoFormat
        {
            get
            {
                return _videoFormat;
            }
            set
            {
                _videoFormat = value;
                OnPropertyChanged("FrameLength");
                OnPropertyChanged("FrameRate");
            }
        }

        /// <summary>
        /// Uses the first usable source: VideoFormat's frame length when it is assigned, finite and
        /// non-zero; then the playee's source info at time 0; then one period of the output
        /// frequency (50 Hz gives 0.02 s); otherwise 0. Callers treat 0 as an unknown frame length.
        /// </summary>
        public MTime FrameLength
        {
            get
            {

                if ((VideoFormat.FrameLength.IsAssigned) &&
                    (!VideoFormat.FrameLength.IsInfinity) &&
                    (VideoFormat.FrameLength.Seconds != 0.0))
                {
                    return VideoFormat.FrameLength;
                }
                else
                {
                    if ((Player != null) && (Player.Playee != null))
                    {
                        VideoSourceInfo sourceInfo;
                        Player.Playee.GetVideoSourceInfo(new MTime(0.0), out sourceInfo);
                        if ((sourceInfo.VideoFormat.FrameLength.IsAssigned) &&
                            (!sourceInfo.VideoFormat.FrameLength.IsInfinity))
                        { return sourceInfo.VideoFormat.FrameLength; }
                        else if (Player.OutputSettings.OutputFrequency > 0)
                        {
                            return (MTime)(1.0 / Player.OutputSettings.OutputFrequency);
                        }
                    }
                }
                return new MTime(0.0);
            }
        }

        /// <summary>
        /// The inverse of FrameLength, for example 0.04 s gives 25; 0 when the frame length is
        /// unknown.
        /// </summary>
        public double FrameRate
        {
            get
            {
                if (FrameLength.Seconds > 0)
                    return 1.0 / FrameLength.Seconds;
                return 0.0;
            }
        }

        /// <summary>
        /// Sets the Player for this model.  This causes registration with events on the player object to maintain display
        /// and operation state
        /// </summary>
        /// <param name="player"></param>
        /// <param name="isp"></param>
        /// <param name="initialPos"></param>
        public void SetPlayer(IPlayer player, bool isp, MTime initialPos)
        {
            // Unhooks the previous player before replacing it, so the old player's events no
            // longer reach this model.
            if (Player != null)
            {
                Player.PropertyChanged -= OnPlayerPropertyChanged;
            }

            Player = player;
            var allowedDisplayModes = AllowedDisplayModes;
            if (allowedDisplayModes != null)
            {
                Player.Playback_AllowedDisplayMode = new HashSet<PlaybackDisplayMode>(allowedDisplayModes);
                // The current display mode is assigned back to itself after the allowed set
                // changes.
                Player.Playback_DisplayMode = Player.Playback_DisplayMode;
                OnPropertyChanged("PlaybackDisplayMode");
            }
            
            // Marks are cleared so the previous clip's marks do not carry over.
            MarkIn = MTime.Unassigned;
            MarkOut = MTime.Unassigned;

            // Passing false re-announces the frame values and Duration without moving the
            // position.
            OnAssetLoadedOrPlayerLoaded(false);

            IsPlayable = isp;
            // An unassigned initialPos means the position is taken from the player.
            _position = initialPos.IsAssigned ? initialPos : player.Position;
            OnPropertyChanged("Position");

            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Add Player.PropertyChanged handler"))
            {
                // The handler is attached only after the position is set, so no player
                // notification can run before this model is initialised.
                Player.PropertyChanged += OnPlayerPropertyChanged;
            }
            // Inlay mouse events are forwarded only in DVD mode.
            DVDMode = player is IDVDPlayer;

            Has3DContent = player.Has3DContent();
        }

        /// <summary>
        /// True only from the IsAssetLoaded notification. It then moves the cached position to the
        /// player start, or 0 with no player, without issuing a seek.
        /// </summary>
        private void OnAssetLoadedOrPlayerLoaded(bool isNeedResetPosition)
        {
            if (isNeedResetPosition)
            {
                if (Player != null)
                {
                    _position = Player.Start;
                }
                else
                {
                    _position = (MTime)0;
                }
                OnPropertyChanged("Position");
            }
            OnPropertyChanged("FrameLength");
            OnPropertyChanged("FrameRate");
            OnPropertyChanged("Duration");
        }

        /// <summary>
        /// Sets the Player for this model.  This causes registration with events on the player object to maintain display
        /// and operation state
        /// </summary>
        /// <param name="player"></param>
        /// <param name="isp"></param>
        public void SetPlayer(IPlayer player, bool isp)
        {
            // Same as the three-argument overload, with the start position taken from the player.
            SetPlayer(player, isp, MTime.Unassigned);
        }

        /// <summary>
        /// The last frame of clip.
        /// </summary>
        public MTime LastFramePos
        {
            // Player.End minus one output period. Example: at 25 Hz with End 10 it is 9.96.
            // Without a frequency it is End itself, and with no player it is 0.
            get
            {
                MTime lastFramePos = new MTime(0.0);
                if (Player != null)
                {
                    double frequency = Player.OutputSettings.OutputFrequency;
                    if (frequency > 0.0)
                    {
                        double frameRate = 1.0 / frequency;
                        lastFramePos = Player.End - (MTime)frameRate;
                    }
                    else
                    {
                        lastFramePos = Player.End;
                    }
                }
                return lastFramePos;
            }
        }
        #endregion Misc Properties

        #region Public Properties

        /// <summary>
        /// Wait for the seek to occur  But keep track of where it is
        /// while we are waiting
        /// </summary>
        public MTime WantSeekPosition
        {
            // Announced on every assignment, even an unchanged one.
            get { return _wantSeekPosition; }
            set
            {
                _wantSeekPosition = value;
                OnPropertyChanged("WantSeekPosition");
            }
        }

        /// <summary>
        /// Retrieves the current player position, or converts from a passed Player position for this player.
        /// The position is always the given in the time coordinates of the source, prior to adjustment
        /// for IN, Out, Trim start, or trim end.
        /// </summary>
        public MTime Position
        {
            // The getter returns the cached value, kept current by player notifications and by
            // this setter. The setter aligns the value to FrameLength and does nothing with no
            // player or when the aligned value is unchanged; the seek is issued before the change
            // is announced.
            get
            {
                return _position;
            }
            set
            {
                MTime newPos = FrameLength > 0 ? value.Align(FrameLength) : value;
                if (Player != null && _position != newPos)
                {
                    _position = newPos;
                    SeekToPos(_position);
                    OnPropertyChanged("Position");
                }
            }
        }

        private MTime _position;

        /// <summary>
        /// Returns the same object as Player.
        /// </summary>
        public IPlayer SliceInfoChanged
        {
            get { return Player; }
        }

        private IPlayer _player;
        /// <summary>
        /// Assigning directly only stores the player and announces dependent values. Only SetPlayer
        /// subscribes to the player's events.
        /// </summary>
        public IPlayer Player
        {
            get { return _player; }
            set
            {
                _player = value;
                OnPropertyChanged("Player");
                OnPropertyChanged("Range_Start");
                OnPropertyChanged("Range_End");
                OnPropertyChanged("PlaybackDisplayMode");
                UpdateDefaulPlaybackMode();
            }
        }

        /// <summary>
        /// Forwards inlay mouse events to the player only in DVD mode and only when the event's
        /// JobID matches the player's.
        /// </summary>
        private void OnInlayMouseEvent(RemoteInlayMouseEventArgs args)
        {
            if (!DVDMode || Player == null || args == null)
                return;

            if (args.JobID != Player.JobID)
                return;
            Player.RemoteMouseEvent(args.RCMEvent,
                                    args.MousePosition,
                                    args.InlayDimension);
        }

        private int _loopState;

        /// <summary>
        /// Setting 1 starts looping between MarkIn and MarkOut before the value is stored.
        /// </summary>
        public int LoopState
        {
            get { return _loopState; }
            set
            {
                if (_loopState != value)
                {
                    if (value == 1 && Player != null)
                        SetLoop(MarkIn, MarkOut);
                    _loopState = value;
                    OnPropertyChanged("LoopState");
                }
            }
        }

        /// <summary>
        /// Static, so it is shared by every TransportModel; see TogglePlayReverse.
        /// </summary>
        private static bool _ignorePositionChange = false;

        private int _rewindState;

        /// <summary>
        /// 1 while rewinding at 5x; ExecuteStopPlay sets it back to 0.
        /// </summary>
        public int RewindState
        {
            get { return _rewindState; }
            set
            {
                if (_rewindState != value)
                {
                    _rewindState = value;
                    OnPropertyChanged("RewindState");
                }
            }
        }

        private int _fastforwardState;

        /// <summary>
        /// 1 while fast-forwarding at 5x; ExecuteStopPlay sets it back to 0.
        /// </summary>
        public int FastForwardState
        {
            get { return _fastforwardState; }
            set
            {
                if (_fastforwardState != value)
                {
                    _fastforwardState = value;
                    OnPropertyChanged("FastForwardState");
                }
            }
        }

        private bool _resumeOnSeek;

        /// <summary>
        /// Read by ExecuteStep to decide whether playback resumes after a step.
        /// </summary>
        public bool ResumeOnSeek
        {
            get { return _resumeOnSeek; }
            set
            {
                _resumeOnSeek = value;
                OnPropertyChanged("ResumeOnSeek");
            }
        }

        private bool _dvdMode;

        /// <summary>
        /// SetPlayer sets this when the player is an IDVDPlayer.
        /// </summary>
        public bool DVDMode
        {
            get { return _dvdMode; }
            protected set
            {
                _dvdMode = value;
                OnPropertyChanged("DVDMode");
            }
        }

        /// <summary>
        /// Uses the first match: the mark span when both marks are set and IsNeedMarkDuration is
        /// true, then the view range, then the player bounds. Example: marks 2 s and 5 s with mark
        /// duration on give 3 s. With no player and no range it is 0.
        /// </summary>
        public MTime Duration
        {
            get
            {
                MTime duration = new MTime(0.0);
                if (MarkIn.IsAssigned && MarkOut.IsAssigned && _isNeedMarkDuration)
                {
                    duration = MarkOut - MarkIn;
                }
                else if (Range_Start.IsAssigned && Range_End.IsAssigned)
                {
                    duration = Range_End - Range_Start;
                }
                else if (Player != null)
                {
                    duration = Player.End - Player.Start;
                }
                return duration;
            }
        }

        /// <summary>
        /// Unassigned is always accepted. A value after an assigned MarkOut is clamped to MarkOut,
        /// so MarkIn never passes it. Every assignment re-announces MarkIn and Duration.
        /// </summary>
        public MTime MarkIn
        {
            get { return _markIn; }
            set
            {
                if (value.IsUnassigned)
                {
                    _markIn = value;
                }
                else if (!_markOut.IsUnassigned && value > _markOut)
                {
                    _markIn = _markOut;
                }
                else
                {
                    _markIn = value;
                }
                OnPropertyChanged("MarkIn");
                OnPropertyChanged("Duration");
            }
        }

        private bool _markInState;
        /// <summary>
        /// Reads false while marks are disabled, whatever the stored value.
        /// </summary>
        public bool MarkInState
        {
            get
            {
                if (!IsMarkInOutEnabled)
                    return false;
                return _markInState;
            }
            set
            {
                if (_markInState != value)
                {
                    _markInState = value;
                    OnPropertyChanged("MarkInState");
                }
            }
        }

        private bool _markOutState;
        /// <summary>
        /// Reads false while marks are disabled, whatever the stored value.
        /// </summary>
        public bool MarkOutState
        {
            get
            {
                if (!IsMarkInOutEnabled)
                    return false;
                return _markOutState;
            }
            set
            {
                if (_markOutState != value)
                {
                    _markOutState = value;
                    OnPropertyChanged("MarkOutState");
                }
            }
        }

        /// <summary>
        /// Unassigned is always accepted. A value before an assigned MarkIn is clamped to MarkIn,
        /// so MarkOut never precedes it.
        /// </summary>
        public MTime MarkOut
        {
            get { return _markOut; }
            set
            {
                if (value.IsUnassigned)
                {
                    _markOut = value;
                }
                else if (!_markIn.IsUnassigned && value < _markIn)
                {
                    _markOut = _markIn;
                }
                else
                {
                    _markOut = value;
                }
                OnPropertyChanged("MarkOut");
                OnPropertyChanged("Duration");
            }
        }

        private bool _isScrubbing;
        public bool IsScrubbing
        {
            get { return _isScrubbing; }
            set
            {
                _isScrubbing = value;
                OnPropertyChanged("IsScrubbing");
            }
        }

        private bool _isAudioScrubbing;
        /// <summary>
        /// Passed to every Player.Seek, so scrubbing can play audio while seeking.
        /// </summary>
        public bool IsAudioScrubbing
        {
            get { return _isAudioScrubbing; }
            set
            {
                if (_isAudioScrubbing != value)
                {
                    _isAudioScrubbing = value;
                    OnPropertyChanged("IsAudioScrubbing");
                }
            }
        }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }
        /// <summary>
        /// Handlers may rewrite start, end and the loop or filter flag by reference. With several
        /// subscribers, each one sees the values left by the previous one.
        /// </summary>
        public event TransPortGetStartEndEventHandler GetStartEnd;

        /// <summary>
        /// Any subscriber can set the flag to false to veto playback in the toggle-play and loop
        /// paths.
        /// </summary>
        public event PlayValidationCallback PlayValidation;
        /// <summary>
        /// When it has subscribers, they are raised first and the play call is deferred to
        /// ApplicationIdle.
        /// </summary>
        public event System.Windows.RoutedEventHandler DealPlay;

        /// <summary>
        /// Returns whether any handler ran; with no handlers the values are left unchanged.
        /// </summary>
        public bool OnGetStartEnd(ref MTime start, ref MTime end, ref bool isLoop)
        {
            if (GetStartEnd != null)
            {
                GetStartEnd(ref start, ref end, ref isLoop);
                return true;
            }
            return false;
        }

        private void OnPlayValidation(ref bool isPlayingValid)
        {
            if (PlayValidation != null)
            {
                PlayValidation(ref isPlayingValid);
            }
        }

        private IEnumerable<PlaybackDisplayMode> _allowedDisplayModes;

        /// <summary>
        /// An enumeration of modes that the Player currently supports.  This would be set by TransportView
        /// and it configures what is considered "allowed" by player object, and, in partiular, the playback
        /// mode that TransportMode "Set" operator works.
        /// </summary>
        public IEnumerable<PlaybackDisplayMode> AllowedDisplayModes
        {
            // These modes reach the player only in SetPlayer; changing them later does not update
            // an attached player.
            get { return _allowedDisplayModes; }
            set
            {
                _allowedDisplayModes = value;
                OnPropertyChanged("AllowedDisplayModes");
            }
        }

        /// <summary>
        /// The  playback mode for physical output.  This would typically 
        /// be _Both, _LefOnly or _RightOnly  ---Player decides which is allowed
        /// when S3D content is played back on a 2D display
        /// </summary>
        public virtual PlaybackDisplayMode PlaybackDisplayMode
        {
            // With no player the getter reports PS_Default. The setter publishes
            // OnPlayerModeChanged with the player's JobID before applying the new mode to the
            // player.
            get
            {
                if (Player != null)
                {
                    return Player.Playback_DisplayMode;
                }
                return PlaybackDisplayMode.PS_Default;
            }
            set
            {
                if (Player != null && PlaybackDisplayMode != value)
                {
                    _eventAggregator.GetEvent<OnPlayerModeChanged>().Publish(new OnPlayerModeChangedArgs(value, Player.JobID));
                    Player.Playback_DisplayMode = value;
                    OnPropertyChanged("PlaybackDisplayMode");
                }
            }
        }
        
        private PlaybackDisplayMode _defaultPlaybackMode;
        
        /// <summary>
        /// Loaded from the runtime by UpdateDefaulPlaybackMode.
        /// </summary>
        public PlaybackDisplayMode DefaultPlaybackMode {
            get { return _defaultPlaybackMode; }
            set {
                if (_defaultPlaybackMode != value)
                {
                    _defaultPlaybackMode = value;
                    OnPropertyChanged("DefaultPlaybackMode");
                }
            }
        }

        public virtual ICommand SetPlaybackDisplayModeCommand
        {
            get { return _setPlaybackDisplayModeCommand; }
        }

        /// <summary>
        /// A null parameter is ignored; any other value is cast to PlaybackDisplayMode.
        /// </summary>
        private void ExecuteSetPlaybackModeCommand(object param)
        {
            if (param != null)
            {
                PlaybackDisplayMode = (PlaybackDisplayMode)param;
            }
        }

        /// <summary>
        /// True only when an IRuntime service is registered and reports stereo hardware as
        /// available.
        /// </summary>
        public bool Is3DVisionHardwarePresent
        {
            get
            {
                IRuntime runtime = PublicInterface.Get<IRuntime>();
                return runtime != null && runtime.StereoHardware == RTStereoHardware.StereoAvailable;
            }
        }

        /// <summary>
        /// The setter announces nothing, so Duration does not refresh when this flag changes.
        /// </summary>
        public bool IsNeedMarkDuration
        {
            get
            {
                return _isNeedMarkDuration;
            }
            set
            {
                if (_isNeedMarkDuration != value)
                {
                    _isNeedMarkDuration = value;
                }
            }
        }

        /// <summary>
        /// Re-announces the mark properties, because their values depend on IsPlayable.
        /// </summary>
        public bool IsPlayable
        {
            get { return _isPlayable; }
            set {
                _isPlayable = value;
                OnPropertyChanged("IsPlayable");
                OnPropertyChanged("IsMarkInOutEnabled");
                OnPropertyChanged("MarkInState");
                OnPropertyChanged("MarkOutState");
            }
        }

        /// <summary>
        /// Whether the transport is in trim mode.
        /// </summary>
        public bool IsTrimMode
        {
            // Read by the play and slow-play commands to choose plain play toggling over JKL
            // speeds.
            get { return _isTrimMode; }
            set
            {
                _isTrimMode = value;
                OnPropertyChanged("IsTrimMode");
            }
        }

        #endregion Public Properties

    }
}
