// Stand-in for the native side of CNGRTPlayer: the engine's real-time player, which here renders nothing, keeps the transport's position and state itself and hands out the real-time interface of the object it edits.
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using CompositeCProxy;

namespace LorveTro
{
	partial class CNGRTPlayer
	{
		// The transport as the engine would report it: the position it stands at, or plays from
		// since _playStarted at _playSpeed up to _playTo.
		private PlayerStates _engineState = PlayerStates.Stop;
		private MTime _enginePosition = MTime.Unassigned;
		private DateTime _playStarted;
		private double _playSpeed;
		private MTime _playFrom;
		private MTime _playTo;
		private bool _playLoop;

		public CNGRTPlayer(IntPtr hWindow, IPlayerNotificationDispatcher dispatcher)
			: base(hWindow, dispatcher)
		{
			_iNGViewer = new ViewerHandle();
			_NGRTOutput = new OutputHandle();
			_cmdGetState = new StateHandle();
			_cmdGetPeak = new PeakHandle();
			_cmdGetPeakFA = new PeakHandle();
			_jobQueue = new Queue<JobPlayer>();
			_volume = 1.0f;
		}

		public CNGRTPlayer(IntPtr hWindow)
			: base(hWindow)
		{
			_iNGViewer = new ViewerHandle();
			_NGRTOutput = new OutputHandle();
			_cmdGetState = new StateHandle();
			_cmdGetPeak = new PeakHandle();
			_cmdGetPeakFA = new PeakHandle();
			_jobQueue = new Queue<JobPlayer>();
			_volume = 1.0f;
		}

		public override PlayerType Type
		{
			get
			{
				if (_isTitlePlayer)
				{
					return PlayerType.Title;
				}
				if (this is IDVDPlayer)
				{
					return PlayerType.DVD;
				}
				return this is CNGRTSourcePlayer ? PlayerType.SourceViewer : PlayerType.Timeline;
			}
		}

		/// <summary>
		/// Queues a connect job for the object and wakes the refresh thread, which runs it; the
		/// result is handed over through EndOpenRTInterface. Without a playee no refresh thread
		/// runs, so no request is made (null).
		/// </summary>
		public override IAsyncResult BeginOpenRTInterface<T>(ID id, AsyncCallback callback, object state, bool bAsync)
		{
			if (GetPlayee() == null)
			{
				return null;
			}
			JobRTConnect job = new JobRTConnect();
			job._asyncResult = new PlayerAsyncResult(state);
			job._id = id;
			job._interfaceType = typeof(T);
			job._player = this;
			job._callback = callback;
			lock (this)
			{
				job._playerJobId = ++JobPlayer._sPlayerJobId;
				_jobQueue.Enqueue(job);
			}
			SetRefreshEvent(true);
			return job._asyncResult;
		}

		public override bool CloseRTInterface(IRTInterface interFace)
		{
			lock (this)
			{
				if (interFace != null && ReferenceEquals(interFace, _iTitler))
				{
					_iTitler = null;
				}
				CPIComBase connected = interFace as CPIComBase;
				if (connected != null)
				{
					connected.SeekRequested -= OnRTInterfaceBase_SeekRequested;
				}
			}
			return interFace != null;
		}

		private void FillJobPlayer(JobPlayer job)
		{
			job._playee = GetPlayee();
			job._playerStart = Start;
			job._playerEnd = End;
			if (job._playee != null)
			{
				job._playeeStart = job._playee.Start;
				job._playeeEnd = job._playee.End;
			}
			job._currentPosition = GetPosition();
			job._forceDisplayQuality = _ForceDisplayQuality;
			job._forceCPUDisplay = _ForceCPUDisplay;
			job._playbackQuality = Playback_Quality;
			job._soloAudioNode = _SoloAudioNode;
			job._soloVideoNode = _SoloVideoNode;
			job._soloContextMode = (eSoloMode)_SoloContextMode;
			job._editVideoNode = _EditVideoNode;
			job._OutputSettings = _set_outputSettings;
			job._iJobID = JobID;
		}

		private bool ExecuteJobPlayer(JobPlayer job, bool bRecompile)
		{
			job.PropertyChanged += OnJobPlayerPropertyChanged;
			try
			{
				return job.Execute();
			}
			finally
			{
				job.PropertyChanged -= OnJobPlayerPropertyChanged;
				job._ret_CalcPosition = MTime.Unassigned;
			}
		}

		/// <summary>
		/// The viewer is (re)opened on the playee: a forced refresh recompiles, any other only
		/// updates.
		/// </summary>
		private RefreshResult refreshRecompileOrUpdate(bool force)
		{
			lock (this)
			{
				if (GetPlayee() == null)
				{
					return RefreshResult.None;
				}
				_bViewerOpen = true;
			}
			return force ? RefreshResult.Recompile : RefreshResult.None;
		}

		private void refreshCloseViewer()
		{
			lock (this)
			{
				_bViewerOpen = false;
				_engineState = PlayerStates.Stop;
				_enginePosition = MTime.Unassigned;
			}
		}

		/// <summary>
		/// Opens the viewer on the new playee and stands at its first seek position, else at its
		/// start.
		/// </summary>
		protected override void refreshOnNewPlayee()
		{
			CPlayee playee = GetPlayee();
			lock (this)
			{
				if (playee == null)
				{
					_bViewerOpen = false;
					_engineState = PlayerStates.Stop;
					return;
				}
				_bViewerOpen = true;
				_enginePosition = _FirstSeekPos.IsAssigned ? _FirstSeekPos : playee.DefaultViewStart;
				_engineState = PlayerStates.Pause;
			}
		}

		protected override bool SuspendRT()
		{
			lock (this)
			{
				_bViewerOpen = false;
				_engineState = PlayerStates.Suspended;
			}
			return true;
		}

		protected override bool pollStartQueryStateAndPosition()
		{
			lock (this)
			{
				return _bViewerOpen;
			}
		}

		protected override bool pollFinishQueryStateAndPosition(ref MTime currentPosition, ref PlayerStates state)
		{
			lock (this)
			{
				if (!_bViewerOpen)
				{
					return false;
				}
				if ((_engineState & PlayerStates.Playing) != 0)
				{
					MTime position = _playFrom + (DateTime.Now - _playStarted).TotalSeconds * _playSpeed;
					bool past = _playSpeed >= 0 ? position >= _playTo : position <= _playTo;
					if (past && _playLoop)
					{
						_playStarted = DateTime.Now;
						position = _playFrom;
					}
					else if (past)
					{
						position = _playTo;
						_engineState = PlayerStates.Pause;
					}
					_enginePosition = position;
				}
				currentPosition = _enginePosition;
				state = _engineState;
				return true;
			}
		}

		protected override bool DoSeek(MTime pos, bool bAudio, int syncID, bool bFirstCaller)
		{
			lock (this)
			{
				if (!_bViewerOpen || pos.IsUnassigned)
				{
					return false;
				}
				_enginePosition = pos;
				_engineState = PlayerStates.Pause;
				_lastSeekID = null;
				return true;
			}
		}

		protected override bool DoPause()
		{
			MTime position = default(MTime);
			PlayerStates state = default(PlayerStates);
			pollFinishQueryStateAndPosition(ref position, ref state);
			lock (this)
			{
				if (!_bViewerOpen)
				{
					return false;
				}
				_engineState = PlayerStates.Pause;
				return true;
			}
		}

		/// <summary>
		/// Plays from (else from the current position, or seekTo first when asked) up to to (else
		/// the end) at the speed; a negative speed plays backwards.
		/// </summary>
		protected override bool DoPlay(MTime from, MTime to, MTime seekTo, double speed, bool seekFirst, bool Loop)
		{
			lock (this)
			{
				if (!_bViewerOpen || speed == 0.0)
				{
					return false;
				}
				MTime start = from.IsAssigned ? from : _enginePosition;
				if (seekFirst && seekTo.IsAssigned)
				{
					start = seekTo;
				}
				if (start.IsUnassigned)
				{
					start = Start;
				}
				_playFrom = start;
				_playTo = to.IsAssigned ? to : (speed >= 0 ? End : Start);
				_playSpeed = speed;
				_playLoop = Loop;
				_playStarted = DateTime.Now;
				_enginePosition = start;
				_engineState = speed >= 0 ? PlayerStates.PlayFwd : PlayerStates.PlayRev;
				return true;
			}
		}

		private partial class JobRTConnect
		{
			// The real-time interface asked for, and the player that hands it out.
			public Type _interfaceType;
			public CNGRTPlayer _player;

			// The object must belong to the playee's document.
			private bool Prepare()
			{
				return _playee != null && _id != null && !_id.IsInvalid();
			}

			private bool Recompile()
			{
				return true;
			}

			// The engine gives real-time interfaces for the object it compiles for editing (the
			// edit node, which the title editor sets before it asks). The stand-in engine keeps no
			// kinds of object, so that object, when its document holds it, is wrapped by the class
			// registered for the interface asked for; any other object, or an interface no class is
			// registered for, gets none. The player re-seeks when the interface asks it to.
			private unsafe bool Connect()
			{
				NGID id = _id as NGID;
				if (id == null || !id.Equals(_editVideoNode) || Module1.GetDocumentObject(id.DocId, id.ObjPath) == null)
				{
					return false;
				}
				CIRTInterfaceBase connected = CIRTInterfaceBase.CreateInstance(_interfaceType);
				if (connected == null)
				{
					return false;
				}
				connected.ConnectionPath = id;
				CIRTTitler titler = connected as CIRTTitler;
				if (titler != null)
				{
					titler._instanceId = Module1.TitlerOpen(id.DocId, Module1.GetObjPath(id.ObjPath));
				}
				connected.SeekRequested += _player.OnRTInterfaceBase_SeekRequested;
				_ret_IRTInterface = connected;
				return true;
			}
		}
	}
}
