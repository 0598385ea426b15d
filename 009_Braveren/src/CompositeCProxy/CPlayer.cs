/*
 * Drives playback of one playee at a time for a derived engine class and turns polled engine state
 * into property-change notifications. Derived classes do the engine work through the abstract
 * hooks: seek, play, pause, poll queries and refresh passes. This class keeps the cached position
 * and state, range overrides, solo and edit nodes, and the events that steer a background refresh
 * thread. Calls go in this order: construction hooks system and effect-loading events, SetPlayee
 * waits on them, starts the refresh thread and registers with Poller, then playback calls run,
 * then Close. Notifications go out through the dispatcher, and a DispatchQueue keeps at most one
 * pending post per property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using Braveren.TaltaNia;
using System.Drawing;
using Braveren.AppFramework;
using System.ComponentModel.Design;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CompositeCProxy;

namespace CompositeCProxy
{
	public abstract partial class CPlayer : CExternalInterface, IPlayer, IPollee
	{
		/// <summary>
		/// Each constructor copies this into playerid and then increments it, so the first player
		/// gets id 0. Close and Dispose never decrement it, so ids are not reused.
		/// </summary>
		protected static int playercount = 0;
		/// <summary>
		/// Weak references to every player that has gone through Init, guarded by locking the list
		/// itself. RefreshAll walks it and Close removes this instance's entries. Because the
		/// references are weak, a player that was never closed can still be collected.
		/// </summary>
		private static readonly List<WeakReference> _players = new List<WeakReference>();

		/// <summary>
		/// Backing delegate for PropertyChanged. The add and remove accessors swap it atomically,
		/// and raise_PropertyChanged reads it once before calling it.
		/// </summary>
		private PropertyChangedEventHandler _propertyChanged;
		/// <summary>
		/// Set by SetPlayee and cleared by the refresh thread after refreshOnNewPlayee. While it is
		/// set, the thread runs the new-playee pass without waiting for a refresh request.
		/// </summary>
		protected bool _newPlayee;
		protected bool _PlayRequested;
		protected bool _useCache;
		/// <summary>
		/// Last assigned position read by pollFinishStateAndPosition. GetPosition and the Position
		/// getter return it only while _CalcPos is Unassigned.
		/// </summary>
		protected MTime _position;
		/// <summary>
		/// Override position. When assigned, Position reports it and the poll stops posting
		/// Position notifications of its own. Init resets it to Unassigned.
		/// </summary>
		protected MTime _CalcPos;
		/// <summary>
		/// Window handle passed to the constructor. Derived classes get it through GetInlayHandle,
		/// and it is not used here otherwise.
		/// </summary>
		private IntPtr _hInlay;
		/// <summary>
		/// The current playee, guarded by lock(this). It is null before SetPlayee and after Close,
		/// and SetPlayee refuses to replace a non-null one.
		/// </summary>
		private CPlayee _playee;
		private IPlayerNotificationDispatcher _dispatcher;
		/// <summary>
		/// Auto-reset wake-up for the refresh thread, set by Refresh, SetRefreshEvent and
		/// InitializeViewer. Several sets before the thread waits collapse into one pass.
		/// </summary>
		private AutoResetEvent _refreshEvent;
		/// <summary>
		/// Sticky force flag. Requests OR into it under the lock, and the refresh thread reads and
		/// clears it in one locked step before calling refreshOnPlayeeChanged.
		/// </summary>
		private bool _forceRefresh;
		/// <summary>
		/// Manual-reset stop signal. Close sets it, and when the refresh thread sees it at the top
		/// of its loop it calls refreshOnClose and ends.
		/// </summary>
		private ManualResetEvent _refreshCancelEvent;
		/// <summary>
		/// Manual-reset gate that Init creates signaled; Suspend resets it and Resume sets it.
		/// While it is reset, the refresh thread blocks at the top of its loop and runs no passes.
		/// </summary>
		private ManualResetEvent _refreshActiveEvent;
		private Thread _refreshThread;
		/// <summary>
		/// Auto-reset signal set after each finished refresh pass. Derived classes reach it through
		/// GetRefreshedEvent.
		/// </summary>
		private AutoResetEvent _refreshedEvent;
		/// <summary>
		/// Explicit range start, and the end field below it. Unassigned means the Start and End
		/// getters fall back to the playee's own bounds.
		/// </summary>
		private MTime _start;
		private MTime _end;
		/// <summary>
		/// Holds either a positive assigned time or Unassigned. The setter maps zero, negative and
		/// Unassigned input to Unassigned.
		/// </summary>
		private MTime _fakeoverhang;
		private PlayerStates _stateInfo;
		private PlaybackQuality _PlaybackQuality;
		private PlaybackDisplayMode _PlaybackDisplayMode;
		private HashSet<PlaybackDisplayMode> _AllowedPlaybackDisplayMode;
		/// <summary>
		/// Manual-reset handle returned by NeedStatusPollEvent. Init creates it unsignaled,
		/// InitializeViewer sets it and Close resets it.
		/// </summary>
		private ManualResetEvent _needPollEvent;
		/// <summary>
		/// Peak buffer of 32 floats allocated by Init. The Peaks getter returns this array itself,
		/// so callers see later writes to it.
		/// </summary>
		private float[] _Peaks;
		/// <summary>
		/// Peak channel count, stored in a byte. Init sets 2, and pollFinishGetPeak treats exactly
		/// 32 as the spectrum case that posts PeaksFA instead of Peaks.
		/// </summary>
		private byte _PeakCount;
		/// <summary>
		/// Poll step counter. Its parity picks the query, even for state and position and odd for
		/// peaks. An even value divisible by 10 also triggers the mute, volume, slice-info and
		/// backlog checks.
		/// </summary>
		private int _CmdToExec;
		/// <summary>
		/// Last published volume, with the mute field below it. pollFinishStateAndPosition compares
		/// the Volume and Mute properties against these.
		/// </summary>
		private float _VolumeDisplay;
		private bool _MuteDisplay;
		/// <summary>
		/// Peak arrays keyed by int. Init creates it empty and PeakList returns it as it is.
		/// </summary>
		protected Dictionary<int, float[]> _AllPeaks;
		/// <summary>
		/// Init sets both seek-monitor fields to Off; only _SeekMonitor is exposed through a
		/// property here.
		/// </summary>
		protected eSeekMonitor _SeekMonitor;
		protected eSeekMonitor _LastSeekMonitor;
		protected eSimulateMode _SimulateMode;
		protected bool _ForceCPUDisplay;
		protected RTDisplayQuality? _ForceDisplayQuality;
		protected bool _ForceRescaleForPreview;
		/// <summary>
		/// Solo video node; with the audio node and context mode below, SetSolo sets all three
		/// together. Init resets them to InvalidId and None.
		/// </summary>
		protected ID _SoloVideoNode;
		protected ID _SoloAudioNode;
		protected SoloContextMode _SoloContextMode;
		protected ID _EditVideoNode;
		/// <summary>
		/// Seeking flag reported by IsSeeking. Every set through the property posts an IsSeeking
		/// notification.
		/// </summary>
		protected bool _IsSeeking;
		protected int playerid;
		/// <summary>
		/// Per-property notification slots, each with two flags. Queued means a post is in flight
		/// to the dispatcher. Changed means a newer change arrived while that post was in flight
		/// and still needs a post.
		/// </summary>
		protected readonly DispatchQueue _DQ;
		/// <summary>
		/// First seek time and, below, the no-compile flag passed to SetPlayee, kept for derived
		/// classes. Init resets both before SetPlayee stores the new values.
		/// </summary>
		protected MTime _FirstSeekPos;
		protected bool _NoCompile;
		/// <summary>
		/// True only while pollFinishStateAndPosition handles a change away from a Suspending or
		/// Suspended state. It is cleared at the end of each successful state poll.
		/// </summary>
		protected bool _IsStateChanging;
		/// <summary>
		/// System service, its started signal, the effect manager and its load signal, all obtained
		/// in CreateSystemEvents. SetPlayee waits on both signals before touching the playee.
		/// </summary>
		private ISystem _system;
		private ManualResetEvent _systemStartedEvent;
		private IEffectManager _effMan;
		private ManualResetEvent _systemEffectLoadedEvent;

		public abstract OutputSettings OutputSettings { get; set; }

		public abstract T OpenRTInterface<T>(ID id, bool bOpenAsyncronly) where T : IRTInterface;

		public abstract bool CloseRTInterface(IRTInterface interFace);

		public abstract IAsyncResult BeginOpenRTInterface<T>(ID id, AsyncCallback callback, object state, bool bAsync) where T : IRTInterface;

		public abstract T EndOpenRTInterface<T>(IAsyncResult asyncResult) where T : IRTInterface;

		public abstract bool CancelOpenRTInterface(IAsyncResult asyncResult);

		/// <summary>
		/// The refresh hooks run on the refresh thread without the player lock held. refreshOnClose
		/// runs when cancel ends the thread, and refreshOnNewPlayee runs for the first pass after
		/// SetPlayee. refreshOnPlayeeChanged runs for later passes, and its result is not used.
		/// </summary>
		protected abstract void refreshOnClose();

		protected abstract RefreshResult refreshOnPlayeeChanged(bool force);

		protected abstract void refreshOnNewPlayee();

		protected abstract bool SuspendRT();

		protected abstract bool ResumeRT();

		protected abstract void OnPositionChanged();

		protected abstract void OnStateChanged();

		protected abstract void OnStartChanged();

		protected abstract void OnEndChanged();

		protected abstract void OnPaint();

		/// <summary>
		/// Poll hooks. The start call begins a state and position query. The finish call returns
		/// the results through its ref arguments, or false when none are available, in which case
		/// nothing cached changes.
		/// </summary>
		protected abstract bool pollStartQueryStateAndPosition();

		protected abstract bool pollFinishQueryStateAndPosition(ref MTime currentPosition, ref PlayerStates state);

		/// <summary>
		/// Engine operations behind Seek, the Position setter, Play and Pause. Their results go
		/// straight back to the caller, except in the Position setter, which drops the result.
		/// </summary>
		protected abstract bool DoSeek(MTime pos, bool bAudio, int syncID, bool bFirstCaller);

		protected abstract bool DoPause();

		protected abstract bool DoPlay(MTime from, MTime to, MTime seekTo, double speed, bool seekFirst, bool Loop);

		/// <summary>
		/// Stores the dispatcher that all notifications are posted through and rejects null. If
		/// construction fails, the base is disposed before the exception leaves.
		/// </summary>
		public CPlayer(System.IntPtr hWindow, IPlayerNotificationDispatcher dispatcher)
		{
			_DQ = new DispatchQueue();
			// Stays false until the last step. Any throw in the try, including the null-dispatcher
			// check, makes the finally call base.Dispose(true).
			bool constructed = false;
			try
			{
				_hInlay = hWindow; // Handle to Player 
				_playee = null;             // Playee 
				_IsStateChanging = false;
				_ForceCPUDisplay = false;
				_ForceDisplayQuality = null;
				_ForceRescaleForPreview = false;
				_IsSeeking = false;
				_useCache = false;

				_dispatcher = dispatcher;
				if (dispatcher == null)
				{
					throw new ArgumentException("IPlayerNotificationDispatcher is NULL");
				}

				_PlaybackQuality = default(PlaybackQuality);
				_PlaybackDisplayMode = default(PlaybackDisplayMode);

				// Takes the next id from the shared counter; for example, the third player built
				// gets 2 and leaves the counter at 3.
				playerid = playercount;
				playercount++;
				// Must run here, because SetPlayee waits on the started event this creates. It
				// also clears the DispatchQueue flags before any poll can read them.
				CreateSystemEvents();
				constructed = true;
			}
			finally
			{
				if (!constructed) base.Dispose(true);
			}
		}

		/// <summary>
		/// Variant without a dispatcher: _dispatcher stays null, so RaisePropertyChangedEvent posts
		/// nothing and pollFinishGetPeak returns false. Otherwise it sets the same defaults, id and
		/// system hooks as the other constructor.
		/// </summary>
		public CPlayer(System.IntPtr hWindow)
		{
			_DQ = new DispatchQueue();
			bool constructed = false;
			try
			{
				_hInlay = hWindow; // Handle to Player 
				_IsStateChanging = false;
				_ForceCPUDisplay = false;
				_ForceRescaleForPreview = false;
				_ForceDisplayQuality = null;
				_IsSeeking = false;
				_PlaybackQuality = default(PlaybackQuality);
				_PlaybackDisplayMode = default(PlaybackDisplayMode);
				_AllowedPlaybackDisplayMode = null;
				_useCache = false;
				playerid = playercount;
				playercount++;

				CreateSystemEvents();
				constructed = true;
			}
			finally
			{
				if (!constructed) base.Dispose(true);
			}
		}

		/// <summary>
		/// OnDestruct is the Dispose(true) path and OnFinalize the Dispose(false) path; both end in
		/// Close.
		/// </summary>
		private void OnDestruct()
		{
			Close();
		}
		private void OnFinalize()
		{
			Close();
		}

		/// <summary>
		/// Handle the poller is given for this player. It is null until the first SetPlayee runs
		/// Init.
		/// </summary>
		public virtual WaitHandle NeedStatusPollEvent
		{
			get
			{
				return (WaitHandle)this._needPollEvent;
			}
		}

		/// <summary>
		/// Begins one poll step: an odd counter starts a peak query, an even one a state and
		/// position query. If the trace levels checked for that branch are all active, it returns
		/// true without querying and leaves the counter unchanged. When the start fails, the
		/// counter advances so the next poll tries the other query. For example, with the counter
		/// at 3 and the base pollStartQueryPeaks returning false, it becomes 4 and the next
		/// StartPoll queries state.
		/// </summary>
		public virtual bool StartPoll()
		{
			bool started;
			if (_CmdToExec % 2 != 0)
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 23) && ResDebug.Is_wPrintf_User_Level_Active(346, 24))
				{
					return true;
				}
				started = this.pollStartQueryPeaks();
			}
			else
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 20) && ResDebug.Is_wPrintf_User_Level_Active(346, 22) && ResDebug.Is_wPrintf_User_Level_Active(346, 21))
				{
					return true;
				}
				started = pollStartQueryStateAndPosition();
			}
			
			if (!started)
			{
				_CmdToExec = _CmdToExec + 1;
			}
			return started;
		}

		/// <summary>
		/// Completes the step chosen by the same parity as StartPoll, then advances the counter
		/// whatever the result, so successive polls alternate. At 0 it finishes a state query and
		/// leaves 1, so the next poll handles peaks.
		/// </summary>
		public virtual bool FinishPoll()
		{
			bool finished;
			
			if (_CmdToExec % 2 != 0)
			{
				finished = this.pollFinishGetPeak();
			}
			else
			{
				finished = this.pollFinishStateAndPosition();
			}

			this._CmdToExec = this._CmdToExec + 1;
			return finished;
		}

		public abstract PlayerType Type { get; }

		public virtual IPlayee Playee
		{
			get
			{
				return _playee;
			}
		}

		public virtual PlayerStates State
		{
			
			// Returns the cached state last stored by pollFinishStateAndPosition, without asking
			// the engine. The trace uses the first level checked if active, else the second.
			// GBMess is created inside the try so the finally disposes it on every exit.
			get
			{
				GBMess gBMess = null;
				PlayerStates playerState;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::State::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::State::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::State::get");
					playerState = this._stateInfo;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return playerState;
			}
		}

		/// <summary>
		/// A plain stored value wrapped in the same trace and GBMess scope. Setting it neither
		/// notifies nor refreshes.
		/// </summary>
		public virtual PlaybackQuality Playback_Quality
		{
			get
			{
				PlaybackQuality playbackQuality;
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Playback_Quality::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Playback_Quality::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Playback_Quality::get");
					playbackQuality = this._PlaybackQuality;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return playbackQuality;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Playback_Quality::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Playback_Quality::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Playback_Quality::set");
					this._PlaybackQuality = value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Stored without tracing and without checking it against Playback_AllowedDisplayMode.
		/// </summary>
		public virtual PlaybackDisplayMode Playback_DisplayMode
		{
			get { return this._PlaybackDisplayMode; }
			set { this._PlaybackDisplayMode = value; }
		}

		public virtual HashSet<PlaybackDisplayMode> Playback_AllowedDisplayMode
		{
			
			// Returns the stored set itself, so changes a caller makes to it are seen here. It is
			// null until a set is assigned.
			get
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::Playback_AllowedDisplayMode::get", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Playback_AllowedDisplayMode::get", objArray1);
				}
				return this._AllowedPlaybackDisplayMode;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Playback_AllowedDisplayMode::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Playback_AllowedDisplayMode::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Playback_AllowedDisplayMode::set");
					this._AllowedPlaybackDisplayMode = value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual MTime Position
		{
			// Reads through GetPosition, so an assigned CalcPos takes precedence over the polled
			// position.
			get
			{
				GBMess gBMess = null;
				MTime position;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Position::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Position::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Position::get");
					position = this.GetPosition();
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return position;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] traceArgs = new object[] { (double)value };
						DebugLog.LogFunc(341, 4, "CPlayer::Position::set", traceArgs);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Position::set", objArray);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Position::set");

					// Seeks video, not audio, with sync id 0 and not as first caller. The DoSeek
					// result is dropped because a setter cannot return it.
					this.DoSeek(value, false, 0, false);
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual MTime CalcPos
		{
			get
			{
				return _CalcPos;
			}
			// An equal value does nothing. Otherwise the value is stored, and a Position
			// notification is posted unless one is already in flight; then Changed is set so a
			// later poll re-posts it. For example, two sets before the dispatcher runs give one
			// post now and one later from the backlog check in pollFinishStateAndPosition.
			set
			{
				if (value == _CalcPos)
				{
					return;
				}

				this._CalcPos = value;
				
				DispatchQueueItem position = this._DQ.Position;
				if (!position.Queued)
				{
					position.Queued = true;
					this._DQ.Position.Changed = false;
					this.RaisePropertyChangedEvent("Position");
				}
				else
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray = new object[] {  };
						DebugLog.Traceln(346, 6, "CPlayer::CalcPos::set" + " " + "Skip Notify Position change", objArray);
					}
					this._DQ.Position.Changed = true;
				}
			}
		}

		public virtual MTime Start
		{
			// An explicit _start wins. While it is Unassigned, the result is the playee's start,
			// or Unassigned when there is no playee.
			get
			{
				GBMess gBMess = null;
				MTime mTime;
				MTime playeeStart;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Start::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Start::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Start::get");
					CPlayee playee = _playee as CPlayee;
					if (playee != null)
					{
						playeeStart = playee.Start;
					}
					else
					{
						playeeStart = MTime.Unassigned;                        
					}
					MTime start = this._start;
					if (start.IsUnassigned)
					{
						mTime = playeeStart;
                        return mTime;
                    }
					mTime = start;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return mTime;
			}
			// Accepted only with a playee and only inside [playee.Start, playee.End); anything
			// else is ignored silently. For a playee spanning 0 to 10, 9.5 is stored and
			// OnStartChanged runs, while 10 is dropped.
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Start::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Start::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Start::set");
					CPlayee playee = _playee as CPlayee;
					if (playee != null)
					{
						if (value >= playee.Start && value < playee.End)
						{
							this._start = value;
							this.OnStartChanged();
						}
					}
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual MTime End
		{
			// Same fallback as Start: the explicit _end first, else the playee's end, else
			// Unassigned.
			get
			{
				GBMess gBMess = null;
				MTime mTime;
				MTime playeeEnd;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::End::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::End::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::End::get");
					CPlayee playee = _playee as CPlayee;
					if (playee != null)
					{
						playeeEnd = playee.End;
					}
					else
					{
						playeeEnd = MTime.Unassigned;
						
					}
					MTime end = this._end;
					if (end.IsUnassigned)
					{
						mTime = playeeEnd;
                        return mTime;
					}
					mTime = end;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
                return mTime;
			}
			// Accepted only inside (playee.Start, playee.End], checked against the playee bounds
			// and not against the stored _start. With a playee spanning 0 to 10, 10 is stored and
			// 0 is dropped. OnEndChanged runs only when a value is stored.
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::End::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::End::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::End::set");
					CPlayee playee = _playee as CPlayee;
					if (playee != null)
					{
						if (value <= playee.End && value > playee.Start)
						{
							_end = value;
							this.OnEndChanged();
						}
					}
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual MTime FakeOverhang
		{
			get
			{
				GBMess gBMess = null;
				MTime mTime;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::FakeOverhang::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::FakeOverhang::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::FakeOverhang::get");
					mTime = this._fakeoverhang;
					
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return mTime;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::FakeOverhang::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::FakeOverhang::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::FakeOverhang::set");
					// Only a positive assigned time is kept: 2 is stored, while 0, -1 and
					// Unassigned all store Unassigned.
					if (value.IsAssigned && value > MTime.Zero)
					{
						this._fakeoverhang = value;
					}
					else
					{
						this._fakeoverhang = MTime.Unassigned;
					}
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// The base value 0 makes Resume set the force flag and call WaitForRefresh. A derived
		/// class returning another value skips that step.
		/// </summary>
		public virtual int JobID
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns the peak buffer array, not a copy, so its contents change as peaks are written.
		/// </summary>
		public virtual float[] Peaks
		{
			get
			{
				GBMess gBMess = null;
				float[] singleArray;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::Peaks::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::Peaks::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::Peaks::get");
					singleArray = this._Peaks;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return singleArray;
			}
		}

		public virtual Dictionary<int, float[]> PeakList
		{
			get
			{
				GBMess gBMess = null;
				Dictionary<int, float[]> ints;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::PeakList::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::PeakList::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::PeakList::get");
					ints = this._AllPeaks;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return ints;
			}
		}

		/// <summary>
		/// The base player has no volume control: it returns 1 and ignores sets. Since
		/// _VolumeDisplay also starts at 1, the polled volume check never fires unless a derived
		/// class overrides this.
		/// </summary>
		public virtual float Volume
		{
			get
			{
				return 1f;
			}
			set
			{
			}
		}

		/// <summary>
		/// Mute works the same way: it is fixed at false, matching the initial _MuteDisplay, so the
		/// base posts no Mute notification.
		/// </summary>
		public virtual bool Mute
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public virtual eSeekMonitor SeekMonitor
		{
			get
			{
				GBMess gBMess = null;
				eSeekMonitor _SeekMonitor;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::SeekMonitor::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::SeekMonitor::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::SeekMonitor::get");
					_SeekMonitor = this._SeekMonitor;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return _SeekMonitor;
			}
			// Unlike the getter, the setter has no trace or GBMess scope.
			set
			{
				this._SeekMonitor = value;
			}
		}

		public virtual eSimulateMode SimulateMode
		{
			get
			{
				GBMess gBMess = null;
				eSimulateMode _SimulateMode;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::SimulateMode::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::SimulateMode::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::SimulateMode::get");
					_SimulateMode = this._SimulateMode;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return _SimulateMode;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::SimulateMode::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::SimulateMode::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::SimulateMode::set");
					_SimulateMode = value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual bool ForceCPUDisplay
		{
			get
			{
				GBMess gBMess = null;
				bool _ForceCPUDisplay;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::ForceCPUDisplay::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::ForceCPUDisplay::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::ForceCPUDisplay::get");
					_ForceCPUDisplay = this._ForceCPUDisplay;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return _ForceCPUDisplay;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::ForceCPUDisplay::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::ForceCPUDisplay::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::ForceCPUDisplay::set");
					_ForceCPUDisplay = value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual RTDisplayQuality? ForceDisplayQuality
		{
			get
			{
				GBMess gBMess = null;
				RTDisplayQuality? _ForceDisplayQuality;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::ForceDisplayQuality::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::ForceDisplayQuality::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::ForceDisplayQuality::get");
					_ForceDisplayQuality = this._ForceDisplayQuality;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return _ForceDisplayQuality;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::ForceDisplayQuality::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::ForceDisplayQuality::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::ForceDisplayQuality::set");
					_ForceDisplayQuality = value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual bool ForceRescaleForPreview
		{
			get
			{
				GBMess gBMess = null;
				bool _ForceRescaleForPreview;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::ForceRescaleForPreview::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::ForceRescaleForPreview::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::ForceRescaleForPreview::get");
					_ForceRescaleForPreview = this._ForceRescaleForPreview;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return _ForceRescaleForPreview;
			}
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::ForceRescaleForPreview::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::ForceRescaleForPreview::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::ForceRescaleForPreview::set");
					_ForceRescaleForPreview = value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual bool IsSeeking
		{
			get
			{
				GBMess gBMess = null;
				bool isSeeking;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::IsSeeking::get", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::IsSeeking::get", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::IsSeeking::get");
					isSeeking = this._IsSeeking;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
				return isSeeking;
			}
			// Posts IsSeeking on every set, even when the value is unchanged. There is no
			// DispatchQueue slot for it, so repeated sets are not coalesced.
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::IsSeeking::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::IsSeeking::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::IsSeeking::set");
					this._IsSeeking = value;
					this.RaisePropertyChangedEvent("IsSeeking");
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		public virtual bool UseCache
		{
			get
			{
				return _useCache;
			}
			set
			{
				this._useCache = value;
			}
		}

		/// <summary>
		/// Attaches a playee. It blocks without a timeout until the system has started and, if a
		/// load event was created, until the system effect group has loaded. Then, under the player
		/// lock, it refuses to replace an existing playee, runs Init, stores the playee and its
		/// options, and calls OnNewPlayee. The lock is released before InitializeViewer, whose
		/// refresh signal wakes a thread that takes this same lock.
		/// </summary>
		public virtual bool SetPlayee(IPlayee playee, MTime tFirstSeek, bool NoCompile)
		{
			GBMess gBMess = null;
			ManualResetEvent _systemEffectLoadedEvent;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] traceArgs = new object[] { playee, tFirstSeek, NoCompile };
					DebugLog.LogFunc(341, 4, "CPlayer::SetPlayee", traceArgs);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] traceArgs = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::SetPlayee", traceArgs);
				}
				gBMess = new GBMess(346, 4, "CPlayer::SetPlayee");

				this._systemStartedEvent.WaitOne();
				_systemEffectLoadedEvent = this._systemEffectLoadedEvent;
				if (_systemEffectLoadedEvent != null)
				{
					_systemEffectLoadedEvent.WaitOne();
				}

				bool locked = false;
				try
				{
					// Monitor.Enter with the ref flag records whether the lock was taken, so the
					// finally releases it only while it is still held.
					Monitor.Enter(this, ref locked);
					if (this._playee != null)
					{
						// Close clears _playee, so a player can be reused by calling Close and
						// then SetPlayee again.
						throw new InvalidOperationException("Must close Player before setting new Playee!");
					}
					Init();
					// The cast requires a CPlayee; any other IPlayee throws InvalidCastException
					// here.
					this._playee = (CPlayee)playee;
					_newPlayee = true;
					_NoCompile = NoCompile;
					_FirstSeekPos = tFirstSeek;
					OnNewPlayee();
					// The lock is released here and the flag cleared, so the finally does not exit
					// the monitor a second time.
					Monitor.Exit(this);
					locked = false;
					GC.KeepAlive(this);
					return this.InitializeViewer();
				}
				finally
				{
					if (locked) Monitor.Exit(this);
				}
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
		}

		/// <summary>
		/// These overloads fill in Unassigned for the first seek and false for NoCompile.
		/// </summary>
		public virtual bool SetPlayee(IPlayee playee, bool NoCompile)
		{
			MTime unassigned = MTime.Unassigned;
			return this.SetPlayee(playee, unassigned, NoCompile);
		}

		public virtual bool SetPlayee(IPlayee playee, MTime tFirstSeek)
		{
			return this.SetPlayee(playee, tFirstSeek, false);
		}

		public virtual bool SetPlayee(IPlayee playee)
		{
			MTime unassigned = MTime.Unassigned;
			return this.SetPlayee(playee, unassigned, false);
		}

		/// <summary>
		/// Traces and forwards the caller's audio flag, sync id and first-seek flag to DoSeek. The
		/// two-argument overload passes id 0 and false.
		/// </summary>
		public virtual bool Seek(MTime pos, bool bAudio, int id, bool bFirstSeek)
		{
			bool result;
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] { pos };
					DebugLog.LogFunc(341, 4, "CPlayer::Seek", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Seek", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Seek");
				result = this.DoSeek(pos, bAudio, id, bFirstSeek);
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return result;
		}

		public virtual bool Seek(MTime pos, bool bAudio)
		{
			bool result;
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] { pos };
					DebugLog.LogFunc(341, 4, "CPlayer::Seek", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Seek", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Seek");
				result = this.DoSeek(pos, bAudio, 0, false);
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return result;
		}

		public virtual bool Play(MTime from, MTime to, MTime seekTo, double speed, bool seekFirst, bool Loop)
		{
			bool result;
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] { speed };
					DebugLog.LogFunc(341, 4, "CPlayer::Play", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Play", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Play");
				// WaitForRefresh is called with 500 and false before DoPlay. Its outcome is not
				// checked, so DoPlay runs either way.
				this.WaitForRefresh(500, false);
				result = this.DoPlay(from, to, seekTo, speed, seekFirst, Loop);
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// No separate seek target and no seek-first; from, to, speed and looping pass through.
		/// </summary>
		public virtual bool Play(MTime from, MTime to, double speed, bool Loop)
		{
			MTime unassigned = MTime.Unassigned;
			return this.Play(from, to, unassigned, speed, false, Loop);
		}

		/// <summary>
		/// Unassigned from and to, normal speed 1 and no looping.
		/// </summary>
		public virtual bool Play()
		{
			MTime mTime;
			MTime unassigned = MTime.Unassigned;
			mTime = MTime.Unassigned;
			return this.Play(mTime, unassigned, 1, false);
		}

		public virtual bool Pause()
		{
			bool result;
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::Pause", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Pause", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Pause");
				result = this.DoPause();
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// The parameter named Close hides the Close method inside this body. When it is true,
		/// SuspendRT runs first and its result is ignored. Resetting the active event parks the
		/// refresh thread at the top of its next loop. The result is false only before the first
		/// SetPlayee, when the event does not exist yet.
		/// </summary>
		public virtual bool Suspend(bool Close)
		{
			GBMess gBMess = null;
			ManualResetEvent _refreshActiveEvent;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::Suspend", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Suspend", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Suspend");
				if (Close)
				{
					this.SuspendRT();
				}
				_refreshActiveEvent = this._refreshActiveEvent;
				if (_refreshActiveEvent != null)
				{
					_refreshActiveEvent.Reset();
					return true;
				}
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return false;
		}

		public virtual bool Suspend()
		{
			return this.Suspend(false);
		}

		/// <summary>
		/// ResumeRT runs unconditionally, even before any SetPlayee. Then the active event is set
		/// so the refresh thread can run again. With JobID 0, the force flag is set and
		/// WaitForRefresh(500, true) is called. Returns false only when no active event exists yet.
		/// </summary>
		public virtual bool Resume()
		{
			GBMess gBMess = null;
			ManualResetEvent _refreshActiveEvent;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::Resume", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Resume", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Resume");
				this.ResumeRT();
				_refreshActiveEvent = this._refreshActiveEvent;
				if (_refreshActiveEvent != null)
				{
					_refreshActiveEvent.Set();
					if (JobID == 0)
					{
						this._forceRefresh = true;
						WaitForRefresh(500, true);
					}
					return true;
				}
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Under the player lock, the force flag is ORed in, so a later unforced request cannot
		/// cancel an earlier forced one. The auto-reset event is set, so several calls before the
		/// thread wakes produce one pass. Before Init there is no event, and the call only sets the
		/// flag. It returns true in every case.
		/// </summary>
		public virtual bool Refresh(bool forceRecompile)
		{
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] { forceRecompile };
					DebugLog.LogFunc(341, 4, "CPlayer::Refresh", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Refresh", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Refresh");

				lock (this)
				{
					this._forceRefresh = this._forceRefresh | forceRecompile;
					AutoResetEvent _refreshEvent = this._refreshEvent;
					if (_refreshEvent != null)
					{
						_refreshEvent.Set();
					}
				}
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// Detaches the playee and stops refreshing, all under the player lock. Active is reset
		/// before cancel is set; since WaitAny reports the lowest signaled index, the refresh
		/// thread's top-of-loop wait then returns on cancel and runs refreshOnClose. Clearing
		/// _playee lets SetPlayee be called again. System events are unhooked even when no playee
		/// was attached.
		/// </summary>
		public virtual bool Close()
		{
			CPlayee cPlayee;
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::Close", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::Close", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::Close");

				lock (this)
				{
					cPlayee = this._playee as CPlayee;
					if (cPlayee != null)
					{
						Poller.UnregisterClient(this);
						this._refreshActiveEvent.Reset();
						this._refreshCancelEvent.Set();
						cPlayee.UninitializeUpdate();
						this._needPollEvent.Reset();
						this._playee = null;
					}
					CloseSystemEvents();
					if (cPlayee != null)
					{
						// Taken inside lock(this), so the lock order is player first, then list.
						// RefreshAll releases the list lock before it locks any player.
						lock (_players)
						{
							// Matches by reference on the weak target. Entries for other players,
							// including collected ones, are left in place.
							for (int i = 0; i < _players.Count; i++)
							{
								WeakReference weakReference = _players[i];
								if (object.ReferenceEquals(this, weakReference.Target))
								{
									_players.RemoveAt(i);
								}
							}
						}
					}
				}
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return true;
		}

		public virtual bool CleanupRenderFiles()
		{
			return false;
		}

		/// <summary>
		/// With context mode None, both nodes are forced to InvalidId, so every None request
		/// compares as the same state. If nothing changed, it returns at once without a refresh.
		/// Otherwise the three values are stored, and WaitForRefresh(500, true) is called when
		/// doRefresh is set. Every path returns true.
		/// </summary>
		public virtual bool SetSolo(ID VideoNode, ID AudioNode, SoloContextMode ContextMode, bool doRefresh)
		{
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::SetSolo", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::SetSolo", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::SetSolo");
				if (ContextMode == SoloContextMode.None)
				{
					VideoNode = ID.InvalidId;
					AudioNode = ID.InvalidId;
				}
				if (!(this._SoloVideoNode != VideoNode) && (!(this._SoloAudioNode != AudioNode) && this._SoloContextMode == ContextMode))
				{
					return true;
				}
				this._SoloVideoNode = VideoNode;
				this._SoloAudioNode = AudioNode;
				this._SoloContextMode = ContextMode;
				if (!doRefresh)
				{
					return true;
				}
				this.WaitForRefresh(500, true);
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// Stores the edit node and requests a forced refresh only when the id differs. An equal id
		/// returns true and does nothing.
		/// </summary>
		public virtual bool SetEdit(ID VideoNode)
		{
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] {  };
					DebugLog.LogFunc(341, 4, "CPlayer::SetEdit", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::SetEdit", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::SetEdit");
				if (!(this._EditVideoNode != VideoNode))
				{
					return true;
				}
				this._EditVideoNode = VideoNode;
				this.Refresh(true);
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return true;
		}

		/// <summary>
		/// The base has no slice info to check, so the poll never posts SliceInfo, and GetSliceInfo
		/// returns an empty array whatever the range.
		/// </summary>
		public virtual bool CheckSliceInfo()
		{
			return false;
		}

		public virtual SliceInfo[] GetSliceInfo(MTime Start, MTime End)
		{
			SliceInfo[] sliceInfoArray;
			GBMess gBMess = null;
			try
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				{
					object[] objArray = new object[] { Start, End };
					DebugLog.LogFunc(341, 4, "CPlayer::GetSliceInfo", objArray);
				}
				else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				{
					object[] objArray1 = new object[] {  };
					DebugLog.LogFunc(341, 3, "CPlayer::GetSliceInfo", objArray1);
				}
				gBMess = new GBMess(346, 4, "CPlayer::GetSliceInfo");
				sliceInfoArray = new SliceInfo[0];
			}
			finally
			{
				if (gBMess != null)
				{
					gBMess.Dispose();
				}
			}
			return sliceInfoArray;
		}

		/// <summary>
		/// Base stubs for operator editing and remote control return null or false.
		/// </summary>
		public virtual IOperatorProperty EditModal(ID id, OperatorId EffID, IntPtr hMainWnd)
		{
			return null;
		}

		public virtual IOperatorProperty CreateParametersFromContent(ID id, OperatorId EffID, uint inType, IntPtr hMainWnd, PlayerProgressCallback callback)
		{
			return null;
		}

		public virtual bool RemoteControl(eRCCmd RCCmd)
		{
			return false;
		}

		public virtual bool RemoteMouseEvent(eRCMEvent @event, Point mousePosition, Point inlayDimension)
		{
			return false;
		}

		/// <summary>
		/// Delegates to the playee. With no playee attached, this throws NullReferenceException.
		/// </summary>
		public virtual T GetRTInterface<T>() where T : IRTInterface
		{
			return ((CPlayee)this._playee).GetRTInterface<T>();
		}

		/// <summary>
		/// Reads the field once into a local, so the null check and the call see the same playee.
		/// Returns false when none is attached.
		/// </summary>
		public virtual bool Has3DContent()
		{
			CPlayee playee = this._playee;
			if (playee == null)
			{
				return false;
			}
			return playee.Has3DContent();
		}

		public virtual event PropertyChangedEventHandler PropertyChanged
		{
			// Delegates are immutable, so adding builds a new combined delegate, and
			// CompareExchange installs it only if the field still holds the value read. If another
			// thread swapped it first, the loop retries with the new value. The Synchronized
			// attribute also locks this instance, the same lock that lock(this) takes elsewhere.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				PropertyChangedEventHandler current = this._propertyChanged;
				PropertyChangedEventHandler original;
				do
				{
					original = current;
					current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, original + value, current);
				}
				while (current != original);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				PropertyChangedEventHandler current = this._propertyChanged;
				PropertyChangedEventHandler original;
				do
				{
					original = current;
					current = Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this._propertyChanged, original - value, current);
				}
				while (current != original);
			}
		}

		/// <summary>
		/// Copies the delegate to a local, so a concurrent remove between the null check and the
		/// call cannot leave a null to invoke. For posted notifications the handlers run on the
		/// dispatcher's thread.
		/// </summary>
		[SpecialName]
		protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler propertyChangedEventHandler = this._propertyChanged;
			if (propertyChangedEventHandler != null)
			{
				propertyChangedEventHandler(sender, e);
			}
		}

		/// <summary>
		/// Posts a property change asynchronously: the dispatcher later runs
		/// PropertyChangedEventRaisingFunction, which clears the slot and raises PropertyChanged.
		/// Five property names each have a trace level that, when active, drops the post entirely.
		/// With no dispatcher, nothing is posted.
		/// </summary>
		public void RaisePropertyChangedEvent(string propertyName)
		{
			IPlayerNotificationDispatcher _dispatcher = this._dispatcher;
			if ((ResDebug.Is_wPrintf_User_Level_Active(346, 20) && !(propertyName != "SliceInfo")) || (ResDebug.Is_wPrintf_User_Level_Active(346, 22) && !(propertyName != "Position")) || (ResDebug.Is_wPrintf_User_Level_Active(346, 21) && !(propertyName != "State")) || (ResDebug.Is_wPrintf_User_Level_Active(346, 23) && !(propertyName != "Peaks")) || (ResDebug.Is_wPrintf_User_Level_Active(346, 24) && !(propertyName != "PeaksFA")))
			{
				return;
			}
			if (_dispatcher != null)
			{
				PropertyChangedEventArgs propertyChangedEventArg = new PropertyChangedEventArgs(propertyName);
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
				{
					object[] objArray = new object[] { propertyName };
					DebugLog.Traceln(346, 6, "CPlayer::RaisePropertyChangedEvent" + " " + "Notify Property '{0}' changed.", objArray);
				}
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 26))
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 26) && propertyName == "Peaks")
					{
						object[] objArray1 = new object[] {  };
						DebugLog.Traceln(346, 26, "CPlayer::RaisePropertyChangedEvent" + " " + "Peaks changed: event posted.", objArray1);
					}
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 26) && propertyName == "PeaksFA")
					{
						object[] objArray2 = new object[] {  };
						DebugLog.Traceln(346, 26, "CPlayer::RaisePropertyChangedEvent" + " " + "PeaksFA changed: event posted.", objArray2);
					}
				}
				// BeginInvoke returns before any handler runs, so the caller's Queued flag stays
				// set until the dispatcher reaches it. Changes in the meantime only mark Changed.
				_dispatcher.BeginInvoke(new PropertyChangedEventRaisingDelegate(this.PropertyChangedEventRaisingFunction), this, propertyChangedEventArg);
			}
		}

		/// <summary>
		/// Collects the live players under the list lock, then refreshes them after releasing it,
		/// so no player lock is taken while the list is held. Collected entries are skipped.
		/// </summary>
		public static void RefreshAll(bool forceRecompile)
		{
			List<CPlayer> cPlayers = new List<CPlayer>();
			lock (_players)
			{
				foreach (WeakReference weakReference in _players)
				{
					CPlayer target = weakReference.Target as CPlayer;
					if (target == null)
					{
						continue;
					}
					cPlayers.Add(target);
				}
			}
			foreach (CPlayer cPlayer in cPlayers)
			{
				cPlayer.Refresh(forceRecompile);
			}
		}

		/// <summary>
		/// Result type of refreshOnPlayeeChanged; the refresh thread discards it.
		/// </summary>
		protected enum RefreshResult
		{
			None,
			Seek,
			Recompile
		}

		/// <summary>
		/// Picks the first argument when it is assigned, else the second; _st_DeduceStart applies
		/// the same rule. For example, Unassigned and 12 give 12, while 5 and 12 give 5.
		/// </summary>
		protected static MTime _st_DeduceEnd(MTime playerEnd, MTime playeeEnd)
		{
			if (!(playerEnd.IsUnassigned))
			{
				return playerEnd;
			}
			return playeeEnd;
		}

		protected static MTime _st_DeduceStart(MTime playerEnd, MTime playeeEnd)
		{
			if (!(playerEnd.IsUnassigned))
			{
				return playerEnd;
			}
			return playeeEnd;
		}

		/// <summary>
		/// The base peak hooks report failure. An odd-counter StartPoll then advances the counter
		/// to the state query, and an odd-counter FinishPoll returns false without notifying.
		/// </summary>
		protected virtual bool pollStartQueryPeaks()
		{
			return false;
		}

		protected virtual bool pollFinishQueryPeaks()
		{
			return false;
		}

		protected IntPtr GetInlayHandle()
		{
			return this._hInlay;
		}

		protected CPlayee GetPlayee()
		{
			return (CPlayee)this._playee;
		}

		/// <summary>
		/// Works like Refresh without tracing: the force flag ends up true if it was already true
		/// or force is true. For example, false with true gives true, while false with false stays
		/// false. The refresh event is set if it exists.
		/// </summary>
		protected void SetRefreshEvent(bool force)
		{
			lock (this)
			{
				int forced;
				if (!this._forceRefresh && !force)
				{
					forced = 0;
				}
				else
				{
					forced = 1;
				}
				this._forceRefresh = forced != 0;
				AutoResetEvent _refreshEvent = this._refreshEvent;
				if (_refreshEvent != null)
				{
					_refreshEvent.Set();
				}
			}
		}

		protected AutoResetEvent GetRefreshEvent()
		{
			return this._refreshEvent;
		}

		protected AutoResetEvent GetRefreshedEvent()
		{
			return this._refreshedEvent;
		}

		/// <summary>
		/// An assigned CalcPos overrides the polled position; the test uses MTime's inequality
		/// against Unassigned.
		/// </summary>
		protected MTime GetPosition()
		{
			MTime unassigned = MTime.Unassigned;
			if (_CalcPos != unassigned)
			{
				return _CalcPos;
			}
			return this._position;
		}

		protected PlayerStates GetState()
		{
			return _stateInfo;
		}

		protected int GetPeakCount()
		{
			return (int)this._PeakCount;
		}

		/// <summary>
		/// Write-only, and the value is narrowed to a byte. In the default unchecked context 300
		/// becomes 44, and only an exact 32 selects the PeaksFA notification.
		/// </summary>
		protected int PeakCount
		{
			set
			{
				GBMess gBMess = null;
				try
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
					{
						object[] objArray = new object[] {  };
						DebugLog.LogFunc(341, 4, "CPlayer::PeakCount::set", objArray);
					}
					else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.LogFunc(341, 3, "CPlayer::PeakCount::set", objArray1);
					}
					gBMess = new GBMess(346, 4, "CPlayer::PeakCount::set");
					this._PeakCount = (byte)value;
				}
				finally
				{
					if (gBMess != null)
					{
						gBMess.Dispose();
					}
				}
			}
		}

		protected MTime GetSetStart()
		{
			return this._start;
		}

		protected MTime GetSetEnd()
		{
			return this._end;
		}

		/// <summary>
		/// Runs on the dispatcher for each posted change. Queued is cleared for the matching slot
		/// before the event is raised, so a change that arrives during the handlers can post again.
		/// Names without a slot, such as IsSeeking, only raise the event. thisPtr is passed on as
		/// the sender.
		/// </summary>
		private void PropertyChangedEventRaisingFunction(CPlayer thisPtr, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == "Position")
			{
				this._DQ.Position.Queued = false;
			}
			else if (args.PropertyName == "State")
			{
				this._DQ.State.Queued = false;
			}
			else if (args.PropertyName == "Peaks")
			{
				this._DQ.Peaks.Queued = false;
			}
			else if (args.PropertyName == "PeaksFA")
			{
				this._DQ.PeaksFA.Queued = false;
			}
			else if (args.PropertyName == "SliceInfo")
			{
				this._DQ.SliceInfo.Queued = false;
			}
			else if (args.PropertyName == "Volume")
			{
				this._DQ.Volume.Queued = false;
			}
			else if (args.PropertyName == "Mute")
			{
				this._DQ.Mute.Queued = false;
			}
			if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
			{
				object[] objArray = new object[] { args.PropertyName };
				DebugLog.Traceln(346, 6, "CPlayer::PropertyChangedEventRaisingFunction" + " " + "Notify {0} changed", objArray);
			}
			this.raise_PropertyChanged(thisPtr, args);
		}

		/// <summary>
		/// Body of the refresh thread started by Init. Each loop waits for the active gate or
		/// cancel, then waits for a reason to refresh unless a new playee is pending. It then runs
		/// one pass, with the player lock released around the derived refresh hook. The lock is
		/// held only while shared fields are read or changed, so Close and Refresh can run during a
		/// pass.
		/// </summary>
		private void RefreshThreadProc()
		{
			try
			{
				while (true)
				{
					bool locked = false;
					try
					{
						WaitHandle[] waitHandleArray;
						WaitHandle[] waitHandleArray1;
						WaitHandle[] waitHandleArray2;
						int num;
						int num1 = -1;
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
						{
							object[] objArray = new object[] {  };
							DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Waiting for Lock(1)", objArray);
						}
						Monitor.Enter(this, ref locked);
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
						{
							object[] objArray1 = new object[] {  };
							DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Received Lock(1)", objArray1);
						}
						// The event fields are read under the lock but waited on after it is
						// released, so this wait never blocks Close or Refresh.
						waitHandleArray = new WaitHandle[] { this._refreshActiveEvent, this._refreshCancelEvent };
						Monitor.Exit(this);
						locked = false;
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
						{
							object[] objArray2 = new object[] {  };
							DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Waiting for Active or Cancel", objArray2);
						}
						// Index 1 is cancel. Close resets active before setting cancel, and
						// WaitAny reports the lowest signaled index, so after Close this returns 1
						// rather than 0. While suspended, active is reset and the thread waits
						// here.
						num = WaitHandle.WaitAny(waitHandleArray);
						if (num == 1)
						{
							if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
							{
								object[] objArray3 = new object[] {  };
								DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Received Cancel Event.", objArray3);
							}
							this.refreshOnClose();
							return;
						}

						if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
						{
							object[] objArray4 = new object[] {  };
							DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Waiting for Lock(1)", objArray4);
						}
						Monitor.Enter(this, ref locked);
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
						{
							object[] objArray5 = new object[] {  };
							DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Received Lock(1)", objArray5);
						}
						// A pending new playee skips this wait, so the first pass starts as soon
						// as SetPlayee has run. Otherwise the thread waits for a reason to
						// refresh.
						if (!(this._newPlayee && this._playee != null))
						{
							// No playee: wait for a refresh request or cancel, then start the loop
							// over. A cancel stays signaled, so the top-of-loop wait catches it.
							if (this._playee == null)
							{
								Monitor.Exit(this);
								locked = false;
								waitHandleArray1 = new WaitHandle[] { this._refreshEvent, this._refreshCancelEvent };
								if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
								{
									object[] objArray6 = new object[] {  };
									DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Waiting for Refresh or Cancel(Playee == NULL)", objArray6);
								}
								num1 = WaitHandle.WaitAny(waitHandleArray1);
								if (ResDebug.Is_wPrintf_User_Level_Active(346, 9))
								{
									object[] objArray7 = new object[] {  };
									DebugLog.Traceln(346, 9, "CPlayer::RefreshThreadProc" + " " + "Need Refresh (Playee == NULL)", objArray7);
								}
								continue;
							}

							// With a playee, the playee's ChangedEvent, a refresh request or
							// cancel wakes the thread. A cancel wake falls through to the active
							// check, which fails after Close, and the next loop then exits.
							waitHandleArray2 = new WaitHandle[] { this._refreshEvent, this._refreshCancelEvent, this._playee.ChangedEvent };
							Monitor.Exit(this);
							locked = false;
							if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
							{
								object[] objArray8 = new object[] {  };
								DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Waiting for PlayeeChanged, Refresh, or Cancel", objArray8);
							}
							num1 = WaitHandle.WaitAny(waitHandleArray2);
							if (ResDebug.Is_wPrintf_User_Level_Active(346, 9))
							{
								object[] objArray9 = new object[] { num == 0 ? "Playee Changed" : "Forced Refresh" };
								DebugLog.Traceln(346, 9, "CPlayer::RefreshThreadProc" + " " + "Need Refresh. Reason: {0}", objArray9);
							}
						}

						// Re-checks the gate without blocking, because Suspend may have run while
						// the thread was waiting.
						if (this._refreshActiveEvent.WaitOne(0, true))
						{
							// Discards refresh requests that arrived while the thread was waking,
							// since the pass about to run covers them.
							this._refreshEvent.Reset();
							if (!locked)
							{
								Monitor.Enter(this, ref locked);
							}
							// The lock is released during refreshOnNewPlayee and retaken to clear
							// the flag. If the hook throws, the flag stays set and a later loop
							// repeats the new-playee pass.
							if (this._newPlayee)
							{
								if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
								{
									object[] objArray10 = new object[] {  };
									DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Refreshing New Playee", objArray10);
								}
								Monitor.Exit(this);
								locked = false;
								this.refreshOnNewPlayee();
								Monitor.Enter(this, ref locked);
								this._newPlayee = false;
							}
							else
							{
								if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
								{
									object[] objArray11 = new object[] {  };
									DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Refreshing Old Playee", objArray11);
								}
								// The force flag is read and cleared under the lock, so a forced
								// request arriving during refreshOnPlayeeChanged sets it again for
								// the next pass.
								bool force = this._forceRefresh;
								this._forceRefresh = false;
								Monitor.Exit(this);
								locked = false;
								this.refreshOnPlayeeChanged(force);
							}
							if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
							{
								object[] objArray12 = new object[] {  };
								DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Refreshed", objArray12);
							}
							// Set after both kinds of pass.
							this._refreshedEvent.Set();
						}
						else
						{
							// Gate closed. A wake from the auto-reset refresh event consumed it,
							// so it is set again and the request waits for Resume.
							if (num1 == 0)
							{
								this._refreshEvent.Set();
							}
							if (ResDebug.Is_wPrintf_User_Level_Active(346, 10))
							{
								object[] objArray13 = new object[] {  };
								DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Refresh not active, skipping.", objArray13);
							}
						}
					}
					catch (Exception ex)
					{
						// A failed pass is logged and the lock released if held. The loop then
						// continues after the next refresh request or cancel.
						object[] objArray14 = new object[] { ex };
						DebugLog.Traceln(346, 10, "CPlayer::RefreshThreadProc" + " " + "Refresh failed: {0}", objArray14);
						if (locked)
						{
							Monitor.Exit(this);
							locked = false;
						}
						// After a failed pass the thread waits for the next request or a cancel
						// before trying again.
						WaitHandle.WaitAny(new WaitHandle[] { this._refreshEvent, this._refreshCancelEvent });
					}
					finally
					{
						// Releases the lock when a branch ended while still holding it, such as
						// after the new-playee pass retakes it.
						if (locked)
						{
							Monitor.Exit(this);
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
			}
		}

		/// <summary>
		/// Called from SetPlayee under the player lock each time a playee is attached. It builds
		/// new events and resets range, solo, peak and counter state, then starts the refresh
		/// thread only after these fields are set. The thread runs in the background, so it does
		/// not keep the process alive. Finally, it adds a weak reference for RefreshAll.
		/// </summary>
		private void Init()
		{
			this._needPollEvent = new ManualResetEvent(false);
			this._stateInfo = PlayerStates.None;
			MTime mTime = new MTime(0d);
			this._position = mTime;

			this._refreshedEvent = new AutoResetEvent(false);
			this._refreshEvent = new AutoResetEvent(false);
			this._refreshCancelEvent = new ManualResetEvent(false);
			// Created signaled, so refreshes run until Suspend resets it.
			this._refreshActiveEvent = new ManualResetEvent(true);
			Thread _refreshThread = new Thread(this.RefreshThreadProc);
			this._refreshThread = _refreshThread;
			_refreshThread.Name = "Player Refresh Thread";
			this._refreshThread.IsBackground = true;
			MTime _start = MTime.Unassigned;
			this._start = _start;
			MTime _end = MTime.Unassigned;
			this._end = _end;
			MTime _FirstSeekPos = MTime.Unassigned;
			this._FirstSeekPos = _FirstSeekPos;
			this._forceRefresh = false;
			this._NoCompile = false;
			this._CmdToExec = 0;
			// 32 float slots. With _PeakCount at 2, the Peaks notification is used until the count
			// is set to 32 through PeakCount.
			this._Peaks = new float[32];
			this._PeakCount = 2;
			this._AllPeaks = new Dictionary<int, float[]>();

			this._LastSeekMonitor = eSeekMonitor.Off;
			this._SeekMonitor = eSeekMonitor.Off;
			this._SimulateMode = eSimulateMode.SM_NoCompile;
			this._SoloVideoNode = ID.InvalidId;
			this._SoloAudioNode = ID.InvalidId;
			this._SoloContextMode = SoloContextMode.None;
			this._EditVideoNode = ID.InvalidId;
			MTime _CalcPos = MTime.Unassigned;
			this._CalcPos = _CalcPos;
			this._PlayRequested = false;
			this._VolumeDisplay = 1f;
			this._MuteDisplay = false;
			this._refreshThread.Start();

			lock (_players)
			{
				WeakReference weakReference = new WeakReference(this);
				_players.Add(weakReference);
			}
		}

		/// <summary>
		/// Last step of SetPlayee, run outside the lock. It signals the poll handle, registers this
		/// instance with Poller and sets the refresh event, then returns true.
		/// </summary>
		private bool InitializeViewer()
		{
			this._needPollEvent.Set();
			Poller.RegisterClient(this);
			this._refreshEvent.Set();
			return true;
		}

		/// <summary>
		/// Finishes a state and position poll; false from the derived query returns false with
		/// nothing cached changed. Position counts as changed when none was stored or the new one
		/// differs. Only assigned values are kept, so an Unassigned reading counts as a change but
		/// keeps the old position. Position is not notified, and OnPositionChanged does not run,
		/// while the new state is Suspended.
		/// </summary>
		private bool pollFinishStateAndPosition()
		{
			DispatchQueue DQ;
			PlayerStates StateInfo;
			DispatchQueueItem sliceInfo;
			DispatchQueueItem volume;
			DispatchQueueItem mute;
			DispatchQueueItem state;
			DispatchQueueItem peaks;
			DispatchQueueItem peaksFA;
			DispatchQueueItem position;
			double currentVolume;
			MTime unassigned = default(MTime);
			StateInfo = default(PlayerStates);
			if (!this.pollFinishQueryStateAndPosition(ref unassigned, ref StateInfo))
			{
				return false;
			}
			bool positionChanged = (this._position.IsUnassigned || unassigned != this._position);
			if (unassigned.IsAssigned)
			{
				this._position = unassigned;
			}
			PlayerStates playerState = this._stateInfo;
			bool stateChanged = (StateInfo == playerState ? false : true);
			// True only when the previous state was Suspending or Suspended and the new state
			// differs. It stays true while the notifications below run and is cleared after them.
			this._IsStateChanging = (playerState != PlayerStates.Suspending && playerState != PlayerStates.Suspended ? false : stateChanged);
			this._stateInfo = StateInfo;
			if (positionChanged && StateInfo != PlayerStates.Suspended)
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
				{
					object[] objArray = new object[] { (double)this._position };
					DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Notify Position changed Position: {0}", objArray);
				}
				MTime mTime = MTime.Unassigned;   
				// An assigned CalcPos owns Position notifications, so the polled change is not
				// posted, but OnPositionChanged still runs.
				if (this._CalcPos == mTime)
				{
					DispatchQueueItem positionItem = this._DQ.Position;
					if (!positionItem.Queued)
					{
						positionItem.Queued = true;
						this._DQ.Position.Changed = false;
						this.RaisePropertyChangedEvent("Position");
					}
					else
					{
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
						{
							object[] objArray1 = new object[] {  };
							DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Skip Notify Position change", objArray1);
						}
						this._DQ.Position.Changed = true;
					}
				}
				this.OnPositionChanged();
			}
			if (stateChanged)
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
				{
					object[] objArray2 = new object[] { this._stateInfo };
					DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Notify State changed State: {0}", objArray2);
				}
				DispatchQueueItem stateItem = this._DQ.State;
				if (!stateItem.Queued)
				{
					stateItem.Queued = true;
					this._DQ.State.Changed = false;
					this.RaisePropertyChangedEvent("State");
				}
				else
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray3 = new object[] {  };
						DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Skip Notify State change", objArray3);
					}
					this._DQ.State.Changed = true;
				}
				this.OnStateChanged();
			}
			this._IsStateChanging = false;
			// This method runs only on even counter values, so the extra checks happen on 0, 10,
			// 20 and so on: one state poll in five. Of 0, 2, 4, 6, 8 and 10, only 0 and 10
			// qualify.
			if (this._CmdToExec % 10 == 0)
			{
				if (this.Mute != this._MuteDisplay)
				{
					this._MuteDisplay = Mute;
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray4 = new object[] { this._MuteDisplay };
						DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Notify Mute changed new Mute: {0}", objArray4);
					}
					DispatchQueueItem muteItem = this._DQ.Mute;
					if (!muteItem.Queued)
					{
						muteItem.Queued = true;
						this._DQ.Mute.Changed = false;
						this.RaisePropertyChangedEvent("Mute");
					}
					else
					{
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
						{
							object[] objArray5 = new object[] {  };
							DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Skip Notify Mute change", objArray5);
						}
						this._DQ.Mute.Changed = true;
					}
				}
				// The float Volume is widened to double for the comparison and stored as a float.
				// With the base fixed at 1, it never differs.
				currentVolume = (double)Volume;
				if (currentVolume != this._VolumeDisplay)
				{
					this._VolumeDisplay = Volume;
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray6 = new object[] { (double)this._VolumeDisplay };
						DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Notify Volume changed new Volume: {0}", objArray6);
					}
					DispatchQueueItem volumeItem = this._DQ.Volume;
					if (!volumeItem.Queued)
					{
						volumeItem.Queued = true;
						this._DQ.Volume.Changed = false;
						this.RaisePropertyChangedEvent("Volume");
					}
					else
					{
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
						{
							object[] objArray7 = new object[] {  };
							DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Skip Notify Volume change", objArray7);
						}
						this._DQ.Volume.Changed = true;
					}
				}
				if (this.CheckSliceInfo())
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray8 = new object[] {  };
						DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Notify SliceInfo changed", objArray8);
					}
					DispatchQueueItem sliceInfoItem = this._DQ.SliceInfo;
					if (!sliceInfoItem.Queued)
					{
						sliceInfoItem.Queued = true;
						this._DQ.SliceInfo.Changed = false;
						this.RaisePropertyChangedEvent("SliceInfo");
					}
					else
					{
						if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
						{
							object[] objArray9 = new object[] {  };
							DebugLog.Traceln(346, 6, "CPlayer::pollFinishStateAndPosition" + " " + "Skip Notify SliceInfo change", objArray9);
						}
						this._DQ.SliceInfo.Changed = true;
					}
				}
				// Backlog flush. At most one slot per pass is re-posted: the first with Changed
				// set and no post in flight, checked in the order Position, State, Peaks, PeaksFA,
				// SliceInfo, Volume, Mute. Later slots wait for later passes.
				DQ = this._DQ;
				position = DQ.Position;
				if (position.Changed && !position.Queued)
				{
					position.Queued = true;
					DQ.Position.Changed = false;
					this.RaisePropertyChangedEvent("Position");
				}
				else
				{
					state = DQ.State;
					if (state.Changed && !state.Queued)
					{
						state.Queued = true;
						DQ.State.Changed = false;
						this.RaisePropertyChangedEvent("State");
					}
					else
					{
						peaks = DQ.Peaks;
						if (peaks.Changed && !peaks.Queued)
						{
							peaks.Queued = true;
							DQ.Peaks.Changed = false;
							this.RaisePropertyChangedEvent("Peaks");
						}
						else
						{
							peaksFA = DQ.PeaksFA;
							if (peaksFA.Changed && !peaksFA.Queued)
							{
								peaksFA.Queued = true;
								DQ.PeaksFA.Changed = false;
								this.RaisePropertyChangedEvent("PeaksFA");
							}
							else
							{
								sliceInfo = DQ.SliceInfo;
								if (sliceInfo.Changed && !sliceInfo.Queued)
								{
									sliceInfo.Queued = true;
									DQ.SliceInfo.Changed = false;
									this.RaisePropertyChangedEvent("SliceInfo");
								}
								else
								{
									volume = DQ.Volume;
									if (volume.Changed && !volume.Queued)
									{
										volume.Queued = true;
										DQ.Volume.Changed = false;
										this.RaisePropertyChangedEvent("Volume");
									}
									else
									{
										mute = DQ.Mute;
										if (mute.Changed && !mute.Queued)
										{
											mute.Queued = true;
											DQ.Mute.Changed = false;
											this.RaisePropertyChangedEvent("Mute");
										}
									}
								}
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Finishes a peak poll. False from the derived query, or a missing dispatcher, returns
		/// false without notifying. A peak count of exactly 32 posts PeaksFA and any other count
		/// posts Peaks, with the same in-flight coalescing as the other properties.
		/// </summary>
		private bool pollFinishGetPeak()
		{
			DispatchQueueItem peaksFAItem;
			DispatchQueueItem peaksItem;
			if (!this.pollFinishQueryPeaks())
			{
				return false;
			}
			if (this._dispatcher == null)
			{
				return false;
			}
			if (this._PeakCount != 32)
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
				{
					object[] objArray = new object[] {  };
					DebugLog.Traceln(346, 6, "CPlayer::pollFinishGetPeak" + " " + "Notify Peaks changed", objArray);
				}
				peaksItem = this._DQ.Peaks;
				if (!peaksItem.Queued)
				{
					peaksItem.Queued = true;
					this._DQ.Peaks.Changed = false;
					this.RaisePropertyChangedEvent("Peaks");
				}
				else
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray1 = new object[] {  };
						DebugLog.Traceln(346, 6, "CPlayer::pollFinishGetPeak" + " " + "Skip Notify Peaks change", objArray1);
					}
					this._DQ.Peaks.Changed = true;
				}
			}
			else
			{
				if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
				{
					object[] objArray2 = new object[] {  };
					DebugLog.Traceln(346, 6, "CPlayer::pollFinishGetPeak" + " " + "Notify Spectrum Peaks changed", objArray2);
				}
				peaksFAItem = this._DQ.PeaksFA;
				if (!peaksFAItem.Queued)
				{
					peaksFAItem.Queued = true;
					this._DQ.PeaksFA.Changed = false;
					this.RaisePropertyChangedEvent("PeaksFA");
				}
				else
				{
					if (ResDebug.Is_wPrintf_User_Level_Active(346, 6))
					{
						object[] objArray3 = new object[] {  };
						DebugLog.Traceln(346, 6, "CPlayer::pollFinishGetPeak" + " " + "Skip Notify PeaksFA change", objArray3);
					}
					this._DQ.PeaksFA.Changed = true;
				}
			}
			return true;
		}

		/// <summary>
		/// Called from both constructors. Only OnSystemStarted sets the started event, so SetPlayee
		/// cannot proceed until SystemStarted fires for this instance. The effect-loaded event
		/// exists only if the system priority group was not yet initialized at construction;
		/// otherwise it stays null and SetPlayee skips that wait. All queue slots start idle.
		/// </summary>
		private void CreateSystemEvents()
		{
			this._system = (ISystem)PublicInterface.Get<ISystem>();
			this._systemStartedEvent = new ManualResetEvent(false);
			if (this._system != null)
			{
				this._system.SystemStarted += new EventHandler<EventArgs>(this.OnSystemStarted);
			}
			IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
			this._effMan = effectManager;
			if (effectManager != null && !this._effMan.IsPrioGroupInitialized(OperatorLoadingPriority.System))
			{
				this._systemEffectLoadedEvent = new ManualResetEvent(false);
				this._effMan.PrioGroupInitialized += new OperatorManagerPrioGroupInitializedHandler(this.OnOperatorManagerPrioGroupInitialized);
			}
			this._DQ.Position.Queued = false;
			this._DQ.Position.Changed = false;
			this._DQ.State.Queued = false;
			this._DQ.State.Changed = false;
			this._DQ.Peaks.Queued = false;
			this._DQ.Peaks.Changed = false;
			this._DQ.PeaksFA.Queued = false;
			this._DQ.PeaksFA.Changed = false;
			this._DQ.SliceInfo.Queued = false;
			this._DQ.SliceInfo.Changed = false;
			this._DQ.Volume.Queued = false;
			this._DQ.Volume.Changed = false;
			this._DQ.Mute.Queued = false;
			this._DQ.Mute.Changed = false;
		}

		/// <summary>
		/// Unhooks the handlers added by CreateSystemEvents. The effect handler is removed only
		/// when the load event exists, which is exactly when it was added.
		/// </summary>
		private void CloseSystemEvents()
		{
			if (this._system != null)
			{
				this._system.SystemStarted -= new EventHandler<EventArgs>(this.OnSystemStarted);
				// Once unhooked, the finalizer's Close leaves the system alone: its Shutdown holds the
				// system's lock while it waits for pending finalizers.
				this._system = null;
			}
			if (this._effMan != null && this._systemEffectLoadedEvent != null)
			{
				this._effMan.PrioGroupInitialized -= new OperatorManagerPrioGroupInitializedHandler(this.OnOperatorManagerPrioGroupInitialized);
			}
		}

		private void OnSystemStarted(object sender, EventArgs e)
		{
			this._systemStartedEvent.Set();
		}

		/// <summary>
		/// Sets the load event for whichever priority group reports, without looking at prio;
		/// bContinue is left unchanged.
		/// </summary>
		private void OnOperatorManagerPrioGroupInitialized(object sender, OperatorLoadingPriority prio, List<string> directories, ref bool bContinue)
		{
			this._systemEffectLoadedEvent.Set();
		}

		/// <summary>
		/// Both paths run Close through OnDestruct or OnFinalize, then dispose the base in a
		/// finally, so the base is disposed even if Close throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.OnDestruct();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					this.OnFinalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
	}


}
