/*
 * Moves a timeline position without decoding any media. A System.Threading.Timer fires once per
 * frame interval, each tick is marshalled to the dispatcher thread, and PlayStep moves Position by
 * one frame length forward or backward. Start, End and Position keep each other ordered, with
 * Position clamped into the Start-to-End range. State moves from None to Stop once all four timing
 * values are assigned. Pause disposes the timer and zeroes the speed, and every Play and Seek call
 * pauses first, so each run replaces the previous timer. The remaining IPlayer members return
 * fixed results and keep no playback state.
 */
using System;
using Braveren.TaltaNia;
using System.Drawing;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;

namespace MediaEditor
{
    class PanAndZoomPlayer : DispatcherObject, IPlayer, INotifyPropertyChanged
    {
        private MTime _Start = MTime.Unassigned;
        public MTime Start
        {
            get { return _Start; }            
            set
            {
                // The notification goes out before the value is checked, so listeners also hear
                // when Start becomes unassigned. In that case no clamping or readiness check
                // follows.
                _Start = value;                
                OnPropertyChanged("Start");
                if (_Start.IsUnassigned) return;
                // End is raised to Start through the End setter. That setter then finds Start
                // equal to End and does not set Start back, so the two setters do not recurse
                // further.
                if (_End.IsAssigned && _End < _Start)
                {
                    End = _Start;
                }                 
                // Position is pulled forward through its setter, which also aligns the value and
                // notifies.
                if (_Position.IsAssigned && _Start > _Position)
                {
                    Position = _Start;
                }
                CheckAllReady();
            }
        }
        private MTime _End = MTime.Unassigned;
        public MTime End
        {
            get { return _End; }            
            set
            {
                _End = value;
                OnPropertyChanged("End");                
                if (_End.IsUnassigned) return;
                // Mirrors Start: Start is lowered to End and Position is pulled back. For example,
                // Start 4, Position 6 and a new End of 3 give Start 3 and Position 3.
                if (_Start.IsAssigned && _Start > _End)
                {
                    Start = _End;
                }
                if (_Position.IsAssigned && _End < _Position)
                {
                    Position = _End;
                }
                CheckAllReady();
            }
        }
        private MTime _Position = MTime.Unassigned;
        public MTime Position
        {
            get { return _Position; }
            set
            {                
                _Position = value;
                // The value is aligned using the frame length before the range check.
                if (this.FrameLength.IsAssigned)
                {
                    _Position.Align((double)this.FrameLength);
                }
                if (_Position.IsAssigned)
                {
                    // End is checked before Start. Because the Start and End setters keep Start no
                    // later than End, the result lies in range when both are assigned: with Start
                    // 2 and End 5, 7 becomes 5 and 1 becomes 2.
                    if (_End.IsAssigned && _End < _Position)
                    {
                        _Position = _End;
                    }
                    if (_Start.IsAssigned && _Start > _Position)
                    {
                        _Position = _Start;
                    }
                }
                OnPropertyChanged("Position");
                CheckAllReady();
            }
        }
        /// <summary>
        /// Default frame length of 0.04. Both the timer period and the per-tick step come from it.
        /// </summary>
        private MTime _FrameLength = (MTime)0.04;
        public MTime FrameLength
        {
            get
            {
                return _FrameLength;
            }
            set
            {
                // This setter raises no PropertyChanged.
                _FrameLength = value;
                CheckAllReady();
            }
        }
        /// <summary>
        /// Once all four values are assigned, a player in None becomes Stop. If any value becomes
        /// unassigned, the player pauses and drops to None, raising State changes for Pause and
        /// then None, unless it is in Stop, which it keeps. In every other combination State is
        /// left alone.
        /// </summary>
        private void CheckAllReady()
        {
            bool allReady = _Start.IsAssigned && _End.IsAssigned && _Position.IsAssigned && _FrameLength.IsAssigned;
            if (allReady && _State == PlayerStates.None)
            {
                State = PlayerStates.Stop;
            }
            else if (!allReady && _State != PlayerStates.Stop)
            {
                this.Pause();
                State = PlayerStates.None;
            }
        }

        private PlayerStates _State = PlayerStates.None;
        public PlayerStates State
        {
            get { return _State; }
            // Notifies only on an actual change, and only code in this class can set it.
            private set
            {
                if (_State != value)
                {
                    _State = value;
                    OnPropertyChanged("State");
                }
            }
        }

        /// <summary>
        /// Disposing the timer stops further ticks; a step already queued to the dispatcher then
        /// runs with speed 0 and leaves Position where it is. Always leaves the player Paused and
        /// returns true.
        /// </summary>
        public bool Pause()
        {
            if (_PlayTimer != null)
            {
                _PlayTimer.Dispose();
                _PlayTimer = null;
            }
            _playspeed = 0;
            this.State = PlayerStates.Pause;
            return true;
        }

        /// <summary>
        /// Bounds and speed of the current run, read by PlayStep on the dispatcher thread. _playEnd
        /// is the upper bound going forward and the lower bound going backward.
        /// </summary>
        private MTime _playStart, _playEnd;
        private double _playspeed = 0;
        private bool _playloop;
        /// <summary>
        /// Starts at the enum's default and becomes ShuttleFwd when a run uses a speed other than
        /// 1. A later call with speed 0 then resumes at normal speed instead of stopping.
        /// </summary>
        private PlayerStates _shuttleState;

        /// <summary>
        /// Plays from the current Position to End at normal speed, without looping.
        /// </summary>
        public bool Play()
        {
            return this.Play(_Position, _End, 1, false);
        }
        public bool Play(MTime from, MTime to, MTime tSeek, double speed, bool seekFirst, bool Loop)
        {
            // Speed 0 after a shuttle run turns into normal-speed play up to End, with the shuttle
            // state cleared. Otherwise it pauses and reports false.
            if (speed == 0)
            {
                if (_shuttleState == PlayerStates.ShuttleFwd)
                {
                    speed = 1;
                    to = _End;
                    _shuttleState = default(PlayerStates);
                }
                else
                {
                    this.Pause();
                    _shuttleState = default(PlayerStates);
                    return false;
                }
            }
            // Pausing first disposes any running timer, so only the new timer drives Position.
            this.Pause();
            if (speed != 1 && _shuttleState == default(PlayerStates))
            {
                _shuttleState = PlayerStates.ShuttleFwd;
            }
            // Playback continues from the current Position, not from from. _playStart is only the
            // point a looping run returns to.
            _playStart = from;
            _playEnd = to;
            _playloop = Loop;
            _playspeed = speed;            
            // The period in milliseconds is the frame length divided by the absolute speed, capped
            // at int.MaxValue, and the first tick is due at once. A frame of 0.04 s gives 20 ms at
            // speed 2 and 80 ms at speed -0.5.
            _PlayTimer = new Timer(PlayTick, this, 0, (int)Math.Min(int.MaxValue, _FrameLength.Seconds * 1000 / Math.Abs(speed)));
            // State reads ShuttleFwd for every run, whatever the speed or direction.
            this.State = PlayerStates.ShuttleFwd;
            return true;
        }
        public bool Play(MTime from, MTime to, double speed, bool Loop)
        {
            return this.Play(from, to, MTime.Unassigned, speed, false, Loop);
        }

        /// <summary>
        /// Stops any run, then passes the target through the Position setter, so it is aligned and
        /// clamped to Start and End.
        /// </summary>
        public bool Seek(MTime pos, bool bAudio)
        {
            this.Pause();
            this.Position = pos; 
            return true;
        }

        public bool Seek(MTime pos, bool bAudio, int id, bool bFirst)
        {
            return this.Seek(pos, bAudio);
        }

        private void SyncPlay(MTime newPlayPos)
        {
            this.Position = newPlayPos;
        }

        /// <summary>
        /// System.Threading.Timer runs this on a thread-pool thread. The new position is computed
        /// and applied on the dispatcher thread through PlayStep and SyncPlay.
        /// </summary>
        private void PlayTick(object state)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(this.PlayStep));
        }

        private void PlayStep()
        {
            // Moves one frame length in the direction of the speed's sign. The tick rate, not the
            // step size, sets the playback speed.
            int direction = Math.Sign(_playspeed);
            MTime newPlayPos = _Position + _FrameLength * (MTime)direction;

            // Going forward past _playEnd, a looping run restarts at _playStart. Otherwise
            // playback pauses and jumps to Start, or to _playEnd when Start is unassigned. With
            // Position 4.98, frame 0.04 and _playEnd 5, the step to 5.02 triggers this.
            if (newPlayPos > _playEnd && direction > 0)
            {
                if (_playloop == false)
                {
                    this.Pause();
                    newPlayPos = _Start.IsAssigned ? _Start : _playEnd;
                }
                else newPlayPos = _playStart;
            }
            // Going backward below _playEnd always pauses and parks on _playEnd, with no looping.
            if (newPlayPos < _playEnd && direction < 0)
            {
                this.Pause();
                newPlayPos = _playEnd;
            }
            // The result still passes through the Position setter, which clamps it to Start and
            // End.
            this.SyncPlay(newPlayPos);
        }

        private delegate void SyncPlayDelegate(MTime newPlayPos);

        private Timer _PlayTimer;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propname)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }


        /// <summary>
        /// From here on the IPlayer members hold no playback logic. They return fixed values, null
        /// or default results, and none of them touch the timing fields or the timer above.
        /// </summary>
        public int JobID
        {
            get { return int.MaxValue; }
        }

        public OutputSettings OutputSettings { get; set; } 

        /// <summary>
        /// Peak data is never available: the list and the array are both null, and PeakCount
        /// discards what is assigned.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, float[]> PeakList
        {
            get { return null; }
        }

        public float[] Peaks
        {
            get { return null; }
        }

        public int PeakCount
        {
            set { }
        }

        public PlaybackQuality Playback_Quality { get; set; }

        public PlaybackDisplayMode Playback_DisplayMode { get; set; }

        public System.Collections.Generic.HashSet<PlaybackDisplayMode> Playback_AllowedDisplayMode { get; set; }

        public IPlayee Playee
        {
            get { return null; }
        }

        public eSeekMonitor SeekMonitor { get; set; }

        public eSimulateMode SimulateMode { get; set; }

        public bool ForceCPUDisplay { get; set; }

        public RTDisplayQuality? ForceDisplayQuality { get; set; }

        public bool ForceRescaleForPreview { get; set; }

        public bool IsSeeking { get; set; }

        public MTime FakeOverhang { get; set; }

        /// <summary>
        /// Volume always reads 1 and Mute and UseCache always read false; assignments are
        /// discarded.
        /// </summary>
        public float Volume
        {
            get { return 1; }
            set { }
        }

        public bool Mute
        {
            get { return false; }
            set { }
        }

        public bool UseCache
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Reports success without changing state; a run is stopped only through Pause, Seek or the
        /// end-of-range handling in PlayStep.
        /// </summary>
        public bool Close()
        {
            return true;
        }

        /// <summary>
        /// Real-time interfaces are never provided. Get and Open return the type's default and
        /// Close reports true, while the async Begin, End and Cancel variants below return null,
        /// default and false.
        /// </summary>
        public T GetRTInterface<T>() where T : IRTInterface
        {
            return default(T);
        }

        public T OpenRTInterface<T>(ID id, bool bAync) where T : IRTInterface
        {
            return default(T);
        }

        public bool CloseRTInterface(IRTInterface interFace)
        {
            return true;
        }

        public IOperatorProperty EditModal(ID id, OperatorId EffID, IntPtr hMainWnd)
        {
            return null;
        }

        public IOperatorProperty CreateParametersFromContent(ID id, OperatorId EffID, uint inTpye, IntPtr hMainWnd, PlayerProgressCallback callback)
        {
            return null;
        }

        public SliceInfo[] GetSliceInfo(MTime Start, MTime End)
        {
            return null;
        }

        public bool RemoteControl(eRCCmd RCCmd)
        {
            return false;
        }

        public bool RemoteMouseEvent(eRCMEvent RCMEvent, Point mousePosition, Point inlayDimension)
        {
            return false;
        }

        /// <summary>
        /// Refresh, Resume, the SetPlayee overloads, SetSolo, SetEdit and Suspend all report
        /// success without acting.
        /// </summary>
        public bool Refresh(bool forceRecompile)
        {
            return true;
        }

        public bool Resume()
        {
            return true;
        }

        public bool SetPlayee(IPlayee playee)
        {
            return true;
        }

        public bool SetPlayee(IPlayee playee, MTime FirstSeekPos)
        {
            return true;
        }

        public bool SetPlayee(IPlayee playee, bool NoCompile)
        {
            return true;
        }

        public bool SetPlayee(IPlayee playee, MTime FirstSeekPos, bool NoCompile)
        {
            return true;
        }

        public bool SetSolo(ID VideoNode, ID AudioNode, SoloContextMode ContextMode, bool doRefresh)
        {
            return true;
        }

        public bool SetEdit(ID EditNode)
        {
            return true;
        }

        public bool Suspend()
        {
            return true;
        }

        public bool Suspend(bool Close)
        {
            return true;
        }

        public IAsyncResult BeginOpenRTInterface<T>(ID id, AsyncCallback callback, object state, bool bAync) where T : IRTInterface
        {
            return null;
        }

        public T EndOpenRTInterface<T>(IAsyncResult asyncResult) where T : IRTInterface
        {
            return default(T);
        }

        public bool CancelOpenRTInterface(IAsyncResult asyncResult)
        {
            return false;
        }

        public bool CleanupRenderFiles()
        {
            return false;
        }

        /// <summary>
        /// Reports no 3D content, just as CleanupRenderFiles reports false.
        /// </summary>
        public bool Has3DContent()
        {
            return false;
        }
    }
}
