/*
 * Drives a title editor's preview player and turns user actions into titler edits. Open and close
 * requests go into one lock-guarded slot that a background thread started in the constructor takes
 * and posts to the UI dispatcher, and the thread then waits until the titler interface connect has
 * finished. Commands for grouping, alignment, clipboard, selection and layer creation build title
 * commands and run them through CommandSequence; their enabled state comes from the cached
 * top-level and selected layer lists. Mouse, keyboard and text input are normalized and passed to
 * the current Mode object. Titler notifications refresh those caches and switch between selection
 * and text editing modes. Shutdown must stop the worker thread before the player is closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.Commands;
using ICommand = System.Windows.Input.ICommand;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{

	/// <summary>
	/// Implements the IMG player.
	/// </summary>
	public abstract class IMGPlayerModel : BaseTitleEditorModel, IIMGPlayerModel, IResolutionSettings, IIMGPlayerModelHandle, IModeManger
	{
		/// <summary>
		/// Layer count recorded by the last layer cut or copy. Both paste paths pass it to
		/// CheckMaxLayerLimit, so a paste is refused when that many new layers would push the title
		/// over the layer limit.
		/// </summary>
		private int _inClipboardLayersCount;

		#region IMacAssetMonitor Miembros
        private bool _isMonitoringDisabled;
        public bool IsMonitoringDisabled
        {
            get
            {
                return _isMonitoringDisabled;
            }
            set
            {
                _isMonitoringDisabled = value;
                OnPropertyChanged("IsMonitoringDisabled");
            }
        }
		#endregion

		private IAttributesPanelModel _attributesPanelModel;
		public IAttributesPanelModel AttributesPanelModel
		{
			get { return _attributesPanelModel; }
			set
			{
				_attributesPanelModel = value;
				OnPropertyChanged("AttributesPanelModel");
			}
		}

        #region positions on time line
        /// <summary>
        /// Position, StartPos and EndPos mirror the inlay player model. InlayChanged copies each
        /// one from M_Inlay when M_Inlay raises the matching property change. The setters are
        /// internal, so outside code can read these values but not write them.
        /// </summary>
        private MTime _position = MTime.Zero;
        public MTime Position
        {
            get { return _position; }
            internal set
            {
                _position = value;
                OnPropertyChanged("Position");
            }
        }

        private MTime _startPos = MTime.Zero;
        public MTime StartPos
        {
            get { return _startPos; }
            internal set
            {
                _startPos = value;
                OnPropertyChanged("StartPos");
            }
        }

        private MTime _endPos = MTime.Zero;
        public MTime EndPos
        {
            get { return _endPos; }
            internal set
            {
                _endPos = value;
                OnPropertyChanged("EndPos");
            }
        }

        /// <summary>
        /// Gates KeyDownCommand, KeyUpCommand and TextCompositionInputCommand. While it is false,
        /// keys and typed text reach neither the natural-position toggles nor the current Mode.
        /// </summary>
        public bool CanInput { get; set; }

		/// <summary>
		/// Moves the end of the loaded player to Player.Start + NewDuration and gives the same
		/// range to the inlay model and to the transport marks. Example: with Start 2 and
		/// NewDuration 5, End, EndPos and MarkOut all become 7, and MarkIn becomes 2. Does nothing
		/// while no asset is loaded or no player exists.
		/// </summary>
		public void SetDuration(MTime NewDuration)
		{
			if (M_Inlay != null && M_Inlay.IsAssetLoaded && M_Inlay.Player != null)
			{
				MTime endTime = M_Inlay.Player.Start + NewDuration;
				M_Inlay.Player.End = endTime;
				M_Inlay.EndPos = endTime;
				UpdateMarkInOutOnTransportModel(M_Inlay.Player.Start, endTime);
			}
		}
        #endregion

        #region Player control

		/// <summary>
		/// The setter also hands the new player to the transport model, so the transport controls
		/// always point at the instance this model uses. Assigning null skips that hand-off,
		/// because UpdatePlayerOnTransportModel requires a player.
		/// </summary>
		private IPlayer Player
        {
			get { return _iPlayer; }
            set
            {
                _iPlayer = value;
                UpdatePlayerOnTransportModel();
            }
        }

        /// <summary>
        /// Suspend, Resume, Play, Pause and Seek all forward to the current player and do nothing
        /// while no player is open.
        /// </summary>
        public void Suspend()
        {
            if( Player != null )
            {
                Player.Suspend();
            }
        }

        public void Resume()
        {
            if( Player != null )
            {
                Player.Resume();
            }
        }

        private IPlayer _iPlayer;

        #endregion

        #region player controls for specific binding (statePlaying, isTextLayerSelected)

        /// <summary>
        /// The value is only written and announced when it actually changes. When playback stops
        /// and the transport reports the player at its end position, the player is moved back to
        /// its Start before the notification goes out, so the next play begins from the start of
        /// the range.
        /// </summary>
        private bool _IsPlaying;
        public bool IsPlaying
        {
            get { return _IsPlaying; }
            private set
            {
                if (value != _IsPlaying)
                {
                    _IsPlaying = value;
                    if (!_IsPlaying && TransportModel != null && TransportModel.IsPlayerAtEndPos)
                    {
                        TransportModel.Player.Position = TransportModel.Player.Start;
                    }
                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        private bool _isTextLayerSelected;
        public bool IsTextLayerSelected
        {
            get { return _isTextLayerSelected; }
            private set
            {
                if (_isTextLayerSelected != value)
                {
                    _isTextLayerSelected = value;
                    OnPropertyChanged("IsTextLayerSelected");
                }
            }
        }

        /// <summary>
        /// IsTextLayerSelected becomes true only when exactly one object is selected and that
        /// object is a text object. Two selected text layers, or a single shape, give false. The
        /// flag keeps its old value when there is no adapter or titler.
        /// </summary>
        private void UpdateTextSelected()
        {
            if (Adapter == null || Adapter.Titler == null)
            {
                return;
            }
            IsTextLayerSelected =
                ((Adapter.Titler.GetSelectedObjectCount() == 1) &&
                (Adapter.Titler.GetObjectType(Adapter.Titler.GetSelectedObject(0)) == TitlerObjectTypes.Text));
        }

        #region IPlayerCommands

		/// <summary>
		/// Passing MTime.Unassigned for both ends, with looping off, lets the player use its own
		/// range.
		/// </summary>
		public void Play(double Speed)
		{
			if (Player != null)
			{
				Player.Play(MTime.Unassigned, MTime.Unassigned, Speed, false);
			}
		}

		public void Play(MTime From, MTime To, double Speed, bool Loop)
		{
			if (Player != null)
			{
				Player.Play(From, To, Speed, Loop);
			}
		}

		public void Pause()
		{
			if (Player != null)
			{
				Player.Pause();
			}
		}

		public void Seek(MTime Time)
		{
			if (Player != null)
			{
				Player.Seek(Time, false);
			}
		}
		#endregion

		/// <summary>
		/// This differs from the property FullScreenCommand of the Player in that it only indicates
		/// whether fullscreen is enabled, not whether fullscreen is currently being displayed.
		/// </summary>
		private bool _isFullScreen;
		public bool IsFullScreen
		{
			get
			{
				return this._isFullScreen;
			}
			set
			{
				this._isFullScreen = value;
				this.OnPropertyChanged("IsFullScreen");
			}
		}

		/// <summary> Returns the full screen command if there is one. </summary>
		public ICommand FullScreenCommand
		{
			get
			{
				if (this.M_Inlay == null)
				{
					return null;
				}

				return this.M_Inlay.FullScreenCommand;
			}
		}

		/// <summary>
		/// Runs the inlay's full screen command with a null parameter, but only once an asset is
		/// loaded, a player exists and the command is available.
		/// </summary>
		public void ShowFullScreen()
		{
			if (M_Inlay != null && M_Inlay.IsAssetLoaded && M_Inlay.Player != null && M_Inlay.FullScreenCommand != null)
			{
				M_Inlay.FullScreenCommand.Execute(null);
			}
		}

        #endregion Player control

        #region player open close interface

        /// <summary>
        /// Raised with true and the titler when the titler interface connects. Raised with false
        /// and null on every disconnect, on a final failed connect, and at Shutdown.
        /// </summary>
        public event PlayerStatusChangedDelegate PlayerStatusChanged;

        private ITitler _titler;

        /// <summary>
        /// Holds the interface that OpenRTInterfaceDone obtains from the player. DisconnetPlayer
        /// hands it back and clears it, and IsPlayerConnected tests it for null.
        /// </summary>
        private ITitler Titler
        {
            get { return _titler; }
            set { _titler = value; }
        }

        /// <summary>
        /// True as soon as a player instance exists. The titler may still be connecting;
        /// IsPlayerConnected reports that part.
        /// </summary>
        public bool IsPlayerOpen
        {
            get { return (Player != null); }
        }

        private bool _IsPlayerOpening;
        /// <summary>
        /// Counts a request still waiting in the slot as opening. A caller that asks right after
        /// OpenPlayer therefore sees true before the worker thread has taken the request.
        /// </summary>
        public bool IsPlayerOpening
        {
            get { return (_IsPlayerOpening || _needOpenParam != null); }
        }

        /// <summary>
        /// Stored at open so that every ReconnetPlayer attempt, including the solo fallback retry,
        /// asks for the same interface.
        /// </summary>
        private ID _editID;//保存编辑Id
        /// <summary>
        /// The IMG mode requested at open. OpenRTInterfaceDone applies it to the titler once the
        /// interface arrives.
        /// </summary>
        private IMGMode _imgMode;
        /// <summary>
        /// Started at the end of the constructor and joined in Shutdown. It is the only consumer of
        /// _needOpenParam.
        /// </summary>
        private Thread _openPlayerThread;//UI线程以外的 open player 线程

        /// <summary>
        /// Slot for a single pending request, shared between UI callers and the worker thread under
        /// lock(this). A newer request overwrites an older one that has not yet been taken, so only
        /// the latest open or close is performed.
        /// </summary>
        private OpenTitlerStruct _needOpenParam = null;//操作数据
        /// <summary>
        /// Set by Shutdown. It ends the worker loop and its wait loop, and makes an open action
        /// still queued on the dispatcher return without loading.
        /// </summary>
        private bool _isShutDown;//判断重载、关闭数据线程

        /// <summary>
        /// One queued request for the worker thread. A close request sets only IsClose and leaves
        /// the other fields at their defaults; _OpenPlayer(p) stops right after closing the current
        /// player when IsClose is set.
        /// </summary>
        private class OpenTitlerStruct
        {
            public ID EditID;
            public ID ViewID;
            public ID SoloNodeID;
            public SoloContextMode DefaultMode;
            public IMGMode ImgMode;
            public MTime FirstSeekTime;
            public MTime Start;
            public MTime End;
            public bool IsClose;
        }

        /// <summary>
        /// The public overload takes Start, End, FirstSeekTime, but the private _OpenPlayer takes
        /// FirstSeekTime first and then Start and End. The arguments are reordered on the way
        /// through, so keep that order when editing either signature.
        /// </summary>
        public void OpenPlayer(ID EditID, ID ViewID, ID SoloNodeID, SoloContextMode DefaultMode, IMGMode imgMode, MTime Start, MTime End, MTime FirstSeekTime)
        {
            _OpenPlayer(EditID, ViewID, SoloNodeID, DefaultMode, imgMode, FirstSeekTime, Start, End);
        }

        /// <summary>
        /// Seeks to the current Position and leaves Start and End unassigned, so the player keeps
        /// the range it loads with and the marks follow StartPos and EndPos.
        /// </summary>
        public void OpenPlayer(ID EditID, ID ViewID, ID SoloNodeID, SoloContextMode DefaultMode, IMGMode imgMode)
        {
            _OpenPlayer(EditID, ViewID, SoloNodeID, DefaultMode, imgMode, Position, MTime.Unassigned, MTime.Unassigned);
        }

        /// <summary>
        /// Only queues the request. The load happens later on the UI dispatcher, driven by
        /// PlayerThread, so the player is not open yet when this method returns.
        /// </summary>
        private void _OpenPlayer(ID EditID, ID ViewID, ID SoloNodeID, SoloContextMode DefaultMode, IMGMode imgMode,
            MTime FirstSeekTime, MTime Start, MTime End)
        {
            OpenTitlerStruct param = new OpenTitlerStruct
            {
                EditID = EditID,
                ViewID = ViewID,
                SoloNodeID = SoloNodeID,
                DefaultMode = DefaultMode,
                ImgMode = imgMode,
                FirstSeekTime = FirstSeekTime,
                Start = Start,
                End = End
            };
            NeedOpen(param);
        }

		/// <summary>
		/// Background Thread to open Player
		/// </summary>
        private void PlayerThread()
        {
            // Checks the slot every 10 ms. The request is taken and the slot cleared inside the
            // same lock that NeedOpen uses, so each queued request is handled once and a request
            // arriving meanwhile waits for the next pass.
            while (!_isShutDown)
            {
                OpenTitlerStruct curDealParam = null;
                lock (this)
                {
                    if (_needOpenParam != null)
                    {
                        curDealParam = _needOpenParam;
                        _needOpenParam = null;
                    }
                }
                if (curDealParam != null)
                {

                    // The load must run on the UI thread, so it is posted to the dispatcher at
                    // Background priority, and this thread then waits for the result.
                    _IsPlayerOpening = true;
                    DispatcherOperation op = AppDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate()
                    {
                        if (_isShutDown)
                        {
                            return;
                        }
						// _OpenPlayer(curDealParam) first closes any existing player and then
						// loads. Marks are only updated when that returned true and the inlay now
						// has a loaded player.
						if (_OpenPlayer(curDealParam) && M_Inlay != null && M_Inlay.IsAssetLoaded && M_Inlay.Player != null)
						{
							// When solo partial edit is defined, then the start and end
							// positions are overriden on loading.
							if (!curDealParam.Start.IsUnassigned && !curDealParam.End.IsUnassigned)
							{
								M_Inlay.Player.Start = curDealParam.Start;
								M_Inlay.Player.End = curDealParam.End;
								M_Inlay.StartPos = curDealParam.Start;
								M_Inlay.EndPos = curDealParam.End;

								UpdateMarkInOutOnTransportModel(curDealParam.Start, curDealParam.End);
								return;
							}
							// Without an explicit range, the marks take this model's StartPos and
							// EndPos, which InlayChanged has copied from the inlay while it
							// loaded.
							UpdateMarkInOutOnTransportModel(StartPos, EndPos);
						}
					}));
                    // Waits until the posted open has completed or been aborted and until any
                    // asynchronous titler connect started by ReconnetPlayer has finished, which
                    // OpenRTInterfaceDone signals by clearing _currentAsyncResult. The next
                    // request is therefore not taken while a connect is still pending. Shutdown
                    // breaks the wait at once.
                    while (true)
                    {
                        if (op.Status == DispatcherOperationStatus.Completed || op.Status == DispatcherOperationStatus.Aborted)
                        {
                            if (_currentAsyncResult == null)
                            {
                                break;
                            }
                        }
                        if (_isShutDown)
                        {
                            break;
                        }
                        Thread.Sleep(10);
                    }
                    _IsPlayerOpening = false;
                }
                else
                {
                    Thread.Sleep(10);
                }
            }
        }

        /// <summary>
        /// Overwrites instead of queuing. If OpenPlayer and then ClosePlayer are called before the
        /// worker takes the first request, only the close is performed.
        /// </summary>
        private void NeedOpen(OpenTitlerStruct p)
        {
            lock (this)
            {
                _needOpenParam = p;
            }
        }

        /// <summary>
        /// Runs on the UI thread. The step order is load, seek, take the player, configure it,
        /// solo, read the video format, set the edit, then start the titler connect. Returns true
        /// once a player was loaded and configured, even though the titler connect finishes later.
        /// </summary>
        private bool _OpenPlayer(OpenTitlerStruct p)
        {
            if (p == null)
            {
                return false;
            }
            // The current player is closed before any validation. A close request and an open that
            // fails its checks both leave no player open.
            _ClosePlayer();
            if (p.IsClose)
            {
                return false;
            }
            if (p.ViewID == null)
            {
                return false;
            }
            if (p.ViewID.IsInvalid())
            {
                return false;
            }
            ResDebug.wPrintf(RD.User, RD.Info, ("open player start\n"));

            _imgMode = p.ImgMode;

            if (M_Inlay == null)
            {
                return false;
            }
            //调用 baseplayer 的  
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "IMGPlayerModel: OpenPlayer(). Load INLAY"))
            {
                M_Inlay.Load(p.ViewID, new CustomPlayerInfo(_playerType), p.FirstSeekTime, true);
            }

            // Seeks the loaded player to FirstSeekTime if it does not already report that
            // position.
            if (M_Inlay.Player != null && M_Inlay.Player.Position != p.FirstSeekTime)
            {
                M_Inlay.Player.Seek(p.FirstSeekTime, false);
            }

            // Assigning through the property also registers the new player with the transport
            // model.
            Player = M_Inlay.Player;

            if (Player == null)
            {
                ResDebug.wPrintf(RD.User, RD.Error, ("Player is null after loading from BasePlayer!\n"));
                return false;
            }
            // Opens in re-seek-only simulate mode with progressive output. SetPlayerSimulateMode
            // later switches between this simulate mode and compile mode.
            Player.SimulateMode = eSimulateMode.SM_ReSeekOnly;
            OutputSettings os = new OutputSettings();
            os.eInterlace = VInterlace.Progressive;
            Player.OutputSettings = os;

            //Need to set Renderer to desired Modes (for DVD, MOV)
            IDVDPlayee dvdPlayee = Player.Playee as IDVDPlayee;
            // Only a player whose playee implements IDVDPlayee receives the requested render mode.
            // Other playees are left as loaded.
            if (dvdPlayee != (IDVDPlayee)null)
            {
                dvdPlayee.RenderMode = p.ImgMode;
            }

            // The first solo attempt uses the given node in the requested mode.
            SetSolo(p.SoloNodeID, ID.InvalidId, p.DefaultMode);
            OnGetVideoFormat();

            // The solo node is remembered as the fallback and _soloID is reset, so
            // OpenRTInterfaceDone may retry once in DirectQuery mode if the titler interface does
            // not come back.
            _editID = p.EditID;
            _soloFallbackID = p.SoloNodeID;
            _soloID = ID.InvalidId;

            // Without an edit id no titler connection is attempted, and PlayerStatusChanged is not
            // raised with true for this open.
            if (p.EditID != null)
            {
                SetEdit(p.EditID);
                ReconnetPlayer();//调用本函数重连
            }
            return true;
        }

        /// <summary>
        /// The result of the latest BeginOpenRTInterface call. OpenRTInterfaceDone drops
        /// completions that do not match it, and PlayerThread keeps waiting while it is not null.
        /// </summary>
        IAsyncResult _currentAsyncResult;

        /// <summary>
        /// Starts an asynchronous request for the ITitler interface of _editID, finished in
        /// OpenRTInterfaceDone. Without a player nothing is started and _currentAsyncResult keeps
        /// its previous value.
        /// </summary>
        public void ReconnetPlayer()//player 可能断开连接,在此重连
        {
            ResDebug.wPrintf(RD.User, RD.Info, ("reconnect player start\n"));
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "IMGPlayerModel: ReconnectPlayer(). GetTitlerInterface."))
            {
                if (Player != null)
                {
                    _currentAsyncResult = Player.BeginOpenRTInterface<ITitler>(_editID, OpenRTInterfaceDone, null, true);
                }
            }
        }

        /// <summary>
        /// All handling is posted to the UI dispatcher at Send priority, so the titler, the Player
        /// property and the events are only touched on the UI thread.
        /// </summary>
        private void OpenRTInterfaceDone(IAsyncResult result)
        {
            AppDispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate()
            {
                if (Player == null)
                {
                    _currentAsyncResult = null;
                    return;
                }
                // A completion that is not the current request is stale, for example from a player
                // that was closed and reopened. It is dropped after _currentAsyncResult is
                // cleared.
                if (_currentAsyncResult != result)
                {
                    _currentAsyncResult = null;
                    return;
                }

                Titler = Player.EndOpenRTInterface<ITitler>(result);

                // When no titler comes back, the open is retried once by soloing the fallback node
                // in DirectQuery mode. Setting _soloID marks the retry as used, so a second
                // failure takes the else branch. Example: an open with solo node N fails, then
                // SetSolo(N, invalid, DirectQuery) runs, _soloID becomes N and the connect is
                // retried; a second failure reports false to listeners.
                if (Titler == null)
                {
                    if (!_soloFallbackID.IsInvalid() && _soloID.IsInvalid())
                    {
                        SetSolo(_soloFallbackID, ID.InvalidId, SoloContextMode.DirectQuery);

                        _soloID = _soloFallbackID;

                        ReconnetPlayer();
                    }
                    else
                    {
                        // Clearing first releases PlayerThread's wait even when the throw below
                        // fires because no IErrorHandler is registered.
                        _currentAsyncResult = null;
                        if (PublicInterface.Get<IErrorHandler>() == null)
                        {
                            throw new InvalidOperationException("IErrorHandler implementation is not found");
                        }
                        // It is likely that the Player has closed the Interface and that is ok.
                        if (PlayerStatusChanged != null)
                        {
                            PlayerStatusChanged(this, false, null);
                        }
                    }
                }
                else
                {
                    // On success, natural-position rendering is switched on. Only when the
                    // titler's IMG mode differs from the one requested at open is the mode changed
                    // and the player re-seeked at its current position, so a matching mode costs
                    // no extra seek.
                    Titler.SetRenderNaturalPosition(true, false);

                    if (_imgMode != Titler.GetIMGMode())
                    {
                        Titler.SetIMGMode(_imgMode);
                        Player.Seek(Player.Position, false);
                    }

                    ResDebug.wPrintf(RD.User, RD.Info, ("IMGPlayerModel: ititler interface available\n"));
                    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "IMGPlayerModel: ReconnectPlayer(). Raise PlayerStatusChanged"))
                    {
                        if (PlayerStatusChanged != null)
                        {
                            PlayerStatusChanged(this, true, Titler);//重连成功，通知接口是非空
                        }
                    }
                    // Cleared last, so the worker thread takes the next request only after
                    // listeners have been told about the new titler.
                    _currentAsyncResult = null;
                }
            }

            ));
        }

        /// <summary>
        /// The fallback node from the last open and the node already used for the DirectQuery
        /// retry. _ClosePlayer resets both to InvalidId.
        /// </summary>
        private ID _soloFallbackID = ID.InvalidId;
        private ID _soloID = ID.InvalidId;

        /// <summary>
        /// Returns false without a player or when either node is null; otherwise it returns the
        /// player's own result.
        /// </summary>
        public bool SetSolo(ID VideoNode, ID AudioNode, SoloContextMode mode)
        {
            if (Player == null || VideoNode == null || AudioNode == null)
            {
                return false;
            }

            // In DirectQuery mode ID.InvalidId is sent instead of the given video node. Only the
            // audio node and the mode come from the arguments.
            ID effectiveVideoID = (mode == SoloContextMode.DirectQuery) ? ID.InvalidId : VideoNode;

            return Player.SetSolo(effectiveVideoID, AudioNode, mode, true);
        }

        private bool SetEdit(ID VideoNode)
        {
            if (Player == null)
            {
                return false;
            }

            return Player.SetEdit(VideoNode);
        }

        /// <summary>
        /// Order matters. The titler interface is closed while Player is still set, because
        /// CloseTitlerInterface needs it; only then is the inlay unloaded and Player cleared.
        /// </summary>
        private void _ClosePlayer()
        {   //断开Player 的连接
            DisconnetPlayer();
            if (M_Inlay != null)
            {   //关闭 baseplayer
                M_Inlay.Unload();
                Player = null;
            }

            _soloFallbackID = ID.InvalidId;
            _soloID = ID.InvalidId;
        }

        /// <summary>
        /// Closing goes through the same single slot as opening. It replaces any open that has not
        /// started yet and runs later on the UI thread.
        /// </summary>
        public void ClosePlayer()
        {
            NeedOpen(new OpenTitlerStruct { IsClose = true });//保存需要关闭的信息
        }

        /// <summary>
        /// The titler is put back into Normal IMG mode before its interface is handed back.
        /// Listeners receive false even when no titler was connected.
        /// </summary>
        public void DisconnetPlayer()
        {
            //断开 titler 的连接
            if (Titler != null)
            {
                Titler.SetIMGMode(IMGMode.Normal);
                CloseTitlerInterface(Titler);
            }

            Titler = null;

            if (PlayerStatusChanged != null)
            {
                PlayerStatusChanged(this, false, null);
            }
        }

        public bool IsPlayerConnected()
        {
            return (Titler != null);
        }

        /// <summary>
        /// Returns false without a player. The caller drops its titler reference whatever the
        /// result.
        /// </summary>
        private bool CloseTitlerInterface(ITitler interFace)
        {
            //关闭 titler 的连接
            return Player != null && Player.CloseRTInterface(interFace);
        }

        #endregion player open close interface

		#region IInlayModel Members
		/// <summary>
		/// Passed to CustomPlayerInfo when the inlay loads, so a change takes effect on the next
		/// open.
		/// </summary>
		private PlayerType _playerType = PlayerType.Title;

		public PlayerType PlayerType
		{
			get
			{
				return this._playerType;
			}
			set
			{
				this._playerType = value;
			}
		}

		private bool _isInlayEnabled;
		public bool IsInlayEnabled
		{
			get
			{
				return _isInlayEnabled;
			}
			set
			{
				_isInlayEnabled = value;
				OnPropertyChanged("IsInlayEnabled");
			}
		}
		/// <summary>
		/// Created in the constructor and registered as a nested model. Most player state is read
		/// from it, and InlayChanged mirrors its properties.
		/// </summary>
		public IBasePlayerModel M_Inlay { get; private set; }
        public IBasePlayerModel PlayerModel
		{
			get { return M_Inlay; }
		}

		private ITransportModel _transportModel;
        public ITransportModel TransportModel
        {
            get { return _transportModel; }
            set
            {
                _transportModel = value;
                UpdatePlayerOnTransportModel();
            }
        }

        /// <summary>
        /// Called from both the Player and the TransportModel setters, so the player is handed over
        /// whichever of the two is assigned last.
        /// </summary>
        private void UpdatePlayerOnTransportModel()
        {
            if (Player != null && TransportModel != null)
            {
                TransportModel.SetPlayer(Player, true);
            }
        }

		/// <summary>
		/// Both marks are written only when a transport model is attached; otherwise the range is
		/// not stored anywhere.
		/// </summary>
		private void UpdateMarkInOutOnTransportModel(MTime newMarkIn, MTime newMarkOut)
		{
			if (_transportModel != null)
			{
				_transportModel.MarkIn = newMarkIn;
				_transportModel.MarkOut = newMarkOut;
			}
		}

		/// <summary>
		/// Turns natural-position rendering on only for roll/crawl and overtime editors, only while
		/// paused, and only when it is off. KeyUpCommand calls this when T is released.
		/// </summary>
		public void SetNaturalPositionCommand()
		{
			if (Adapter == null)
			{
				return;
			}
			ITitleEditorModel titleEditorModel = this.FindRootModel().FindModel( typeof( ITitleEditorModel ), true ) as ITitleEditorModel;
			if ( titleEditorModel == null )
			{
				return;
			}

			if( Adapter.Titler.GetRenderNaturalPosition() == false && IsPlaying == false )
			{
				if (titleEditorModel.TitleEditorType == TitleEditorType.RollCrawlEditor ||
					titleEditorModel.TitleEditorType == TitleEditorType.OvertimeTitleEditor)
				{
					Adapter.Titler.SetRenderNaturalPosition(true, true);
				}
			}
		}

		/// <summary>
		/// The counterpart to SetNaturalPositionCommand. KeyDownCommand calls it on a first Ctrl+T
		/// press, and it turns natural-position rendering off while paused, whatever the editor
		/// type.
		/// </summary>
		public void LeaveNaturalPositionCommand()
		{
			if (Adapter == null)
			{
				return;
			}
			if (Adapter.Titler.GetRenderNaturalPosition() && IsPlaying == false)
			{
                Adapter.Titler.SetRenderNaturalPosition(false, true);
			}
		}

		/// <summary>
		/// Set through UpdateInlaySizeCommand. NormalizeXY divides pointer positions by it, and
		/// Size.Empty makes NormalizeXY return fixed points.
		/// </summary>
		private Size _inlaySize = Size.Empty;
		/// <summary>
		/// Inlay Size of actual display surface, not with aspect ratio correction
		/// </summary>
		public Size InlaySize
		{
			get { return _inlaySize; }
			private set
			{
				_inlaySize = value;
				OnPropertyChanged("InlaySize");
			}
		}

		/// <summary>
		/// Read from settings in the constructor, with true as the default, and written back in
		/// Shutdown. A change marks the mode dirty, so the next mouse down rebuilds the mode and
		/// passes the new value to HandleMode.
		/// </summary>
		private bool _altAdjustMode = false;

		public bool AltAdjustMode
		{
			get { return _altAdjustMode; }
			set
			{
				if (_altAdjustMode != value)
				{
					_altAdjustMode = value;
					OnPropertyChanged("AltAdjustMode");
					_isModeDirty = true;
				}
			}
		}

		public event VideoFormatChangedDelegate VideoFormatChanged;
        #endregion

        #region input

        /// <summary>
        /// With no inlay the getter reports Arrow and the setter ignores writes.
        /// </summary>
        private Cursor _cursor = Cursors.Arrow;
        public Cursor Cursor
        {
            get {
                if (M_Inlay == null)
                    return Cursors.Arrow;
                else
                    return _cursor; }
            set
            {
                if (M_Inlay == null)
                    return ;

                _cursor = value;
                OnPropertyChanged("Cursor");
            }
        }

		/// <summary>
		/// The current input mode. Every mouse, key and text event is passed to it, and it is
		/// replaced by calling ExitMode and then assigning a new mode.
		/// </summary>
		public IMode Mode { get; set; }

		/// <summary>
		/// Must run before Mode is replaced, so the outgoing mode receives its Exit call.
		/// </summary>
		private void ExitMode()
		{
			if (Mode != null)
			{
				Mode.Exit();
			}
		}

		private ModelCommand _GroupCommand;
		public ICommand GroupCommand
		{
			get { return _GroupCommand; }
		}
		/// <summary>
		/// Builds a group command with a translated layer-name prefix that selects the new group
		/// afterwards, and runs it through CommandSequence.
		/// </summary>
		private void GroupCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			IGroupObjectsTitleCommand cmd = CreateTitleCommand<IGroupObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.ObjectIds = null;
			cmd.TranslatedGroupLayerNamePrefix = StringTranslator.GetString("Titler.GroupLayerPrefix");
			cmd.SelectGroupObject = true;
			CommandSequence.Execute(cmd);
		}

        /// <summary>
        /// Requires the grouping feature, at least two selected layers that share one parent as
        /// computed in RefreshSelectedLayers, and no group among them. Example: two text layers
        /// under the scene give true; a text layer plus a group gives false.
        /// </summary>
        protected virtual bool GroupCommandCanExecute(object Parameter)
		{
			if (!IsGroupingSupported())
               return false;

			if (SelectedLayers.Count <= 1 || (_doSelectedLayersHaveSameParent == false))
				return false;
			foreach (int layerId in SelectedLayers)
			{
				if (GetObjectTypeFromId(layerId) == TitlerObjectTypes.Group)
				{
					return false;
				}
			}
			return true;
		}

		private ModelCommand _UngroupCommand;
		public ICommand UngroupCommand
		{
			get { return _UngroupCommand; }
		}
		private void UngroupCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			IUngroupObjectsTitleCommand cmd = CreateTitleCommand<IUngroupObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.SelectUngroupedObjects = true;
			CommandSequence.Execute(cmd);
		}

	    /// <summary>
	    /// Enabled when at least one selected object is a group. Any selected DVD button disables
	    /// it, whatever its position in the selection, because the loop returns false as soon as it
	    /// meets one.
	    /// </summary>
	    protected virtual bool UngroupCommandCanExecute(object Parameter)
	    {
			if (Adapter == null)
			{
				return false;
			}

			if (!IsGroupingSupported())
                return false;

			bool canUngroupExists = false;
			for (uint selectedLayerIndex = 0; selectedLayerIndex < Adapter.Titler.GetSelectedObjectCount(); selectedLayerIndex++)
			{
				int selectedId = Adapter.Titler.GetSelectedObject(selectedLayerIndex);
				if (Adapter.Titler.IsDVDButton(selectedId))
				{
					return false; // if a button is selected, then do not allow UngroupCommand
				}
				if (Adapter.Titler.GetObjectType(selectedId) == TitlerObjectTypes.Group)
				{
					canUngroupExists = true;
				}
			}

			return canUngroupExists;
		}

		private ModelCommand _RegroupCommand;
		public ICommand RegroupCommand
		{
			get { return _RegroupCommand; }
		}
		/// <summary>
		/// CanRegroup is checked again here, so an execute call that bypasses CanExecute does
		/// nothing when the titler refuses.
		/// </summary>
		private void RegroupCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (!Adapter.Titler.CanRegroup())
			{
				return;
			}
			IRegroupObjectsTitleCommand cmd = CreateTitleCommand<IRegroupObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.SelectGroupObject = true;
			CommandSequence.Execute(cmd);
		}
		protected virtual bool RegroupCommandCanExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return false;
			}

			if (!IsGroupingSupported())
                return false;

			return (Adapter.Titler.CanRegroup());
		}

		private ModelCommand _AlignCommand;
		public ICommand AlignCommand
		{
			get { return _AlignCommand; }
		}
		/// <summary>
		/// The parameter must be a boxed AlignTypes. Null or any other type is ignored. Space,
		/// Position and Order use the same rule with their own enum types.
		/// </summary>
		private void AlignCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (!(Parameter is AlignTypes))
			{
				return;
			}
			AlignTypes alignType = (AlignTypes)Parameter;
			IAlignObjectsTitleCommand cmd = CreateTitleCommand<IAlignObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.ObjectIds = null;
			cmd.AlignType = alignType;
			CommandSequence.Execute(cmd);
		}
		/// <summary>
		/// Needs two or more selected layers with a common parent and the align feature.
		/// </summary>
		private bool AlignCommandCanExecute(object Parameter)
		{
			if (SelectedLayers.Count <= 1 || (_doSelectedLayersHaveSameParent == false))
				return false;
			if (IsFeatureEnabled[PixieFeatureenum.ePixieFtr_Align.ToString()])
				return true;
			return false;
		}

		private ModelCommand _SpaceCommand;
		public ICommand SpaceCommand
		{
			get { return _SpaceCommand; }
		}
		private void SpaceCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (!(Parameter is csGeometryAxes))
			{
				return;
			}
			csGeometryAxes spaceType = (csGeometryAxes)Parameter;
			ISpaceObjectsTitleCommand cmd = CreateTitleCommand<ISpaceObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.ObjectIds = null;
			cmd.Direction = spaceType;
			CommandSequence.Execute(cmd);
		}
		/// <summary>
		/// Needs three or more selected layers and the same align feature flag. Unlike align, it
		/// does not check for a common parent. Example: two selected layers give false.
		/// </summary>
		private bool SpaceCommandCanExecute(object Parameter)
		{
			if (SelectedLayers.Count <= 2)
				return false;
			if (IsFeatureEnabled[PixieFeatureenum.ePixieFtr_Align.ToString()])
				return true;
			return false;
		}

		private ModelCommand _PositionCommand;
		public ICommand PositionCommand
		{
			get { return _PositionCommand; }
		}
		private void PositionCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (!(Parameter is HandleTypes))
			{
				return;
			}
			HandleTypes positionType = (HandleTypes)Parameter;
			IPositionObjectsTitleCommand cmd = CreateTitleCommand<IPositionObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.ObjectIds = null;
			cmd.Position = positionType;
			CommandSequence.Execute(cmd);
		}
		/// <summary>
		/// Any selection qualifies while the align feature is on.
		/// </summary>
		private bool PositionCommandCanExecute(object Parameter)
		{
			if (SelectedLayers.Count <= 0)
				return false;
			if (IsFeatureEnabled[PixieFeatureenum.ePixieFtr_Align.ToString()])
				return true;
			return false;
		}

		private ModelCommand _OrderCommand;
		public ICommand OrderCommand
		{
			get { return _OrderCommand; }
		}
		private void OrderCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (!(Parameter is OrderTypes))
			{
				return;
			}
			OrderTypes orderingType = (OrderTypes)Parameter;
			IOrderObjectTitleCommand cmd = CreateTitleCommand<IOrderObjectTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.ObjectIds = null;
			cmd.OrderType = orderingType;
			CommandSequence.Execute(cmd);
		}
		/// <summary>
		/// Needs a selection whose layers share a parent. No feature flag is checked.
		/// </summary>
		private bool OrderCommandCanExecute(object Parameter)
		{
			if (SelectedLayers.Count > 0 && _doSelectedLayersHaveSameParent == true)
				return true;
			return false;
		}

		#region Cut

		private ModelCommand _CutCommand;
		public ICommand CutCommand
		{
			get { return _CutCommand; }
		}
		/// <summary>
		/// Chooses between cutting a layer and cutting text. While in text editing with an active
		/// input, a selection of zero letters or of all letters cuts the whole layer and a partial
		/// selection cuts only the text; outside text editing the selected layers are cut. Example:
		/// with 10 letters, selecting 3 gives CutTextCommandExecute and selecting 10 gives
		/// CutLayerCommandExecute.
		/// </summary>
		private void CutCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			// Depending on the edit mode, we need to decide whether the object to be
			// cut is a layer or some text within the text layer.
			if ((Mode is TextMode) && Adapter.Titler.GetSelectedInputId() != -1)
			{
				if (Adapter.Titler.TextLayer_GetSelectCount() == 0)
				{
					// Cut all the text (delete the layer)
					CutLayerCommandExecute(Parameter);
					return;
				}
				if (Adapter.Titler.TextLayer_GetSelectCount() == Adapter.Titler.TextLayer_GetLetterCount())
				{
					// 'Most' of the text is chosen.
					CutLayerCommandExecute(Parameter);
					return;
				}
				// Partial text needs to be cut.
				CutTextCommandExecute(Parameter);
				return;
			}
			CutLayerCommandExecute(Parameter);
		}
		/// <summary>
		/// Follows the same branches as CutCommandExecute, so the enabled state matches what an
		/// execute would do.
		/// </summary>
		protected virtual bool CutCommandCanExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return false;
			}

			// Depending on the edit mode, we need to decide whether the object to be
			// cut is a layer or some text within the text layer.
			if ((Mode is TextMode) && Adapter.Titler.GetSelectedInputId() != -1)
			{
				if (Adapter.Titler.TextLayer_GetSelectCount() == 0)
				{
					//是否可以剪切
					return CutLayerCommandCanExecute(Parameter);
				}
				if (Adapter.Titler.TextLayer_GetSelectCount() == Adapter.Titler.TextLayer_GetLetterCount())
				{
					//是否可以剪切
					return CutLayerCommandCanExecute(Parameter);
				}
				return CutTextCommandCanExecute(Parameter);
			}
			return CutLayerCommandCanExecute(Parameter);
		}

		private ModelCommand _CutTextCommand;
		public ICommand CutTextCommand
		{
			get { return _CutTextCommand; }
		}
		/// <summary>
		/// Removes the selected characters from the active text layer and puts them on the
		/// clipboard. The selection start and count must form a range inside the letter count
		/// before Substring is called. Example: text "Hello" with start 1 and count 3 gives "ell".
		/// </summary>
		private void CutTextCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			DataObject dataObject;
			string cutText = Adapter.Titler.TextLayer_GetText();
			if (String.IsNullOrEmpty(cutText))
			{
				return;
			}
			int nLetters = Adapter.Titler.TextLayer_GetLetterCount();
			if (nLetters < 0)
			{
				return;
			}
			int startPos = Adapter.Titler.TextLayer_GetSelectStart();
			if (startPos < 0)
			{
				return;
			}
			int nSelect = Adapter.Titler.TextLayer_GetSelectCount();
			// Rejects a negative count or a range that ends past the last letter. Example: 5
			// letters with start 3 and count 3 end at 6, so nothing is cut.
			if (nSelect < 0 || startPos + nSelect > nLetters)
			{
				return;
			}
			string selectedString = cutText.Substring(startPos, nSelect);
			if (String.IsNullOrEmpty(selectedString))
			{
				return;
			}

			dataObject = new DataObject(selectedString);
			DataObjectHelper.SetDataNonSerialized(dataObject, "text", selectedString);
			if (Mode is TextMode)
			{
				((TextMode)Mode).TextChanged();
			}
			Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Selected);
			// When the parameter is a ClipboardEventArgs, the data goes into its DataObject
			// instead of the system clipboard. Every cut and copy path uses this rule.
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null)
			{
				ClipboardWrapper.SetDataObject(dataObject);
			}
			else
			{
				clipboardEventArgs.DataObject = dataObject;
			}
			// Paste availability depends on the clipboard contents, so the three paste commands
			// re-query CanExecute after each write.
			RefreshPasteCmdCanExec();
		}
		protected virtual bool CutTextCommandCanExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return false;
			}
			if (Adapter.Titler.GetSelectedInputId() != -1)
			{
				return true;
			}
			return false;
		}

		private ModelCommand _CutLayerCommand;
		public ICommand CutLayerCommand
		{
			get { return _CutLayerCommand; }
		}
		/// <summary>
		/// The selection is serialized before the destroy command runs, so the string holds the
		/// layers that are then removed. If the destroy command cannot be created, the method
		/// returns without touching the clipboard, but the layer count has already been recorded.
		/// </summary>
		private void CutLayerCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			_inClipboardLayersCount = SelectedLayers.Count;
			DataObject dataObject;
			string IMGLayers = Adapter.Titler.CopySelectedObjects();
			IDestroyObjectsTitleCommand cmd = CreateTitleCommand<IDestroyObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			CommandSequence.Execute(cmd);
			dataObject = new DataObject(IMGLayers);
			// The layers are stored both as the data object's plain data and under the
			// IMGObjectList format. Paste looks for that format to choose a layer paste.
			DataObjectHelper.SetDataNonSerialized(dataObject, DragDropFormats.IMGObjectList, IMGLayers);
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null)
			{
				ClipboardWrapper.SetDataObject(dataObject);
			}
			else
			{
				clipboardEventArgs.DataObject = dataObject;
			}
			RefreshPasteCmdCanExec();
		}
		protected virtual bool CutLayerCommandCanExecute(object Parameter)
		{
			return (SelectedLayers.Count > 0);
		}

		#endregion Cut

		#region Copy

		private ModelCommand _CopyCommand;
		public ICommand CopyCommand
		{
			get { return _CopyCommand; }
		}
		/// <summary>
		/// Uses the same branches as cut: all letters or none copies the layer, and a partial
		/// selection copies only the text.
		/// </summary>
		private void CopyCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			// Depending on the edit mode, we need to decide whether the object to be
			// copied is a layer or some text within the text layer.
			if ((Mode is TextMode) && Adapter.Titler.GetSelectedInputId() != -1)
			{
				if (Adapter.Titler.TextLayer_GetSelectCount() == 0)
				{
					// Copy all the text (the layer itself)
					CopyLayerCommandExecute(Parameter);
					return;
				}
				if (Adapter.Titler.TextLayer_GetSelectCount() == Adapter.Titler.TextLayer_GetLetterCount())
				{
					// 'Most' of the text is chosen.
					CopyLayerCommandExecute(Parameter);
					return;
				}
				// Partial text needs to be copied.
				CopyTextCommandExecute(Parameter);
				return;
			}
			CopyLayerCommandExecute(Parameter);
		}
		protected virtual bool CopyCommandCanExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return false;
			}

			// Depending on the edit mode, we need to decide whether the object to be
			// copied is a layer or some text within the text layer.
			if ((Mode is TextMode) && Adapter.Titler.GetSelectedInputId() != -1)
			{
				if (Adapter.Titler.TextLayer_GetSelectCount() == 0)
				{
					// Copy all the text (the layer itself)
					return CopyLayerCommandCanExecute(Parameter);
				}
				if (Adapter.Titler.TextLayer_GetSelectCount() == Adapter.Titler.TextLayer_GetLetterCount())
				{
					// 'Most' of the text is chosen.
					return CopyLayerCommandCanExecute(Parameter);
				}
				return CopyTextCommandCanExecute(Parameter);
			}
			return CopyLayerCommandCanExecute(Parameter);
		}


		private ModelCommand _CopyLayerCommand;
		public ICommand CopyLayerCommand
		{
			get { return _CopyLayerCommand; }
		}
		/// <summary>
		/// Works like a layer cut without the destroy step, and it also records the layer count
		/// used by the paste limit check.
		/// </summary>
		private void CopyLayerCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			_inClipboardLayersCount = SelectedLayers.Count;
			DataObject dataObject;
			string IMGLayers = Adapter.Titler.CopySelectedObjects();
				dataObject = new DataObject(IMGLayers);
			DataObjectHelper.SetDataNonSerialized(dataObject, DragDropFormats.IMGObjectList, IMGLayers);
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null)
			{
				ClipboardWrapper.SetDataObject(dataObject);
			}
			else
			{
				clipboardEventArgs.DataObject = dataObject;
			}
			RefreshPasteCmdCanExec();
		}
		protected virtual bool CopyLayerCommandCanExecute(object Parameter)
		{
			return (SelectedLayers.Count > 0);
		}

		private ModelCommand _CopyTextCommand;
		public ICommand CopyTextCommand
		{
			get { return _CopyTextCommand; }
		}
		/// <summary>
		/// Copies the selected text without deleting it, and does not record a layer count.
		/// </summary>
		private void CopyTextCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			DataObject dataObject;
			string text = Adapter.Titler.TextLayer_GetText();

			int startPos = Adapter.Titler.TextLayer_GetSelectStart();
			int nSelect = Adapter.Titler.TextLayer_GetSelectCount();

			//防止溢出
			if (startPos + nSelect > text.Length)
			{
				// The count is shortened to the text length instead of the copy being refused.
				// Example: length 8, start 5 and count 6 shorten to count 3, copying characters 5
				// to 7. A start past the end leaves a count of zero or less, and the next check
				// returns.
				nSelect = text.Length - startPos;
			}

			if (startPos < 0 || nSelect <= 0)
			{
				return;
			}
			string copyString = text.Substring(startPos, nSelect);

			dataObject = new DataObject(copyString);
			DataObjectHelper.SetDataNonSerialized(dataObject, "text", copyString);

			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null)
			{
				ClipboardWrapper.SetDataObject(dataObject);
			}
			else
			{
				clipboardEventArgs.DataObject = dataObject;
			}
			RefreshPasteCmdCanExec();
		}
		protected virtual bool CopyTextCommandCanExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return false;
			}
			if (Adapter.Titler.GetSelectedInputId() != -1)
			{
				return true;
			}
			return false;
		}

		#endregion Copy

		#region Delete

		private ModelCommand _DeleteTextCommand;
		public ICommand DeleteTextCommand
		{
			get { return _DeleteTextCommand; }
		}
		/// <summary>
		/// Acts only in text editing with an active input. It deletes the selection when there is
		/// one; otherwise it deletes with TextDeleteTypes.Right. Outside text editing nothing
		/// happens.
		/// </summary>
		private void DeleteTextCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if ((Mode is TextMode) && Adapter.Titler.GetSelectedInputId() != -1)
			{
				((TextMode)Mode).TextChanged();
				if (Adapter.Titler.TextLayer_GetSelectCount() > 0)
				{
					Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Selected);
				}
				else
				{
					Adapter.Titler.TextLayer_DeleteText(TextDeleteTypes.Right);
				}
			}
		}
		/// <summary>
		/// Serves as the CanExecute of DeleteTextCommand and only checks that layers are selected,
		/// not that text editing is active.
		/// </summary>
		protected virtual bool DeleteCommandCanExecute(object Parameter)
		{
			return (SelectedLayers.Count > 0);
		}

		private ModelCommand _DeleteLayerCommand;
		public ICommand DeleteLayerCommand
		{
			get { return _DeleteLayerCommand; }
		}
		/// <summary>
		/// Destroys the current selection through a title command without writing to the clipboard.
		/// </summary>
		private void DeleteLayerCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			IDestroyObjectsTitleCommand cmd = CreateTitleCommand<IDestroyObjectsTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			CommandSequence.Execute(cmd);
		}
		private bool DeleteLayerCommandCanExecute(object Parameter)
		{
			return (SelectedLayers.Count > 0);
		}

		#endregion Delete

		#region Paste

		private ModelCommand _PasteCommand;
		public ICommand PasteCommand
		{
			get { return _PasteCommand; }
		}
		/// <summary>
		/// The limit check uses the count from the last layer cut or copy, before the method knows
		/// whether layers or text will be pasted. Data in the IMGObjectList format is pasted as
		/// layers, and clipboard text is inserted only when no layer paste command can be built.
		/// </summary>
		private void PasteCommandExecute(object Parameter)  // 粘贴字幕板
		{
			if (CheckMaxLayerLimit(_inClipboardLayersCount))
				return;

            if (Adapter == null)
			{
				return;
			}
			IDataObject dataObject;
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			// The data comes from the event args when they carry a data object, otherwise from the
			// system clipboard. Every paste helper uses this rule.
			if (clipboardEventArgs == null || clipboardEventArgs.DataObject == null)
			{
				dataObject = ClipboardWrapper.GetDataObject();
			}
			else
			{
				dataObject = clipboardEventArgs.DataObject;
			}
			if (dataObject.GetDataPresent(DragDropFormats.IMGObjectList))
			{
				PasteLayerCommandExecute(Parameter);
				return;
			}
			if (PasteLayerCommandCanExecute(Parameter))  //判断是否有元素可以粘贴
			{
				PasteLayerCommandExecute(Parameter);
				return;
			}
			PasteTextCommandExecute(Parameter);
		}

		/// <summary>
		/// Follows PasteCommandExecute's order, so the command is enabled when either a layer paste
		/// or a text paste would run.
		/// </summary>
		protected virtual bool PasteCommandCanExecute(object Parameter)  // 判断是否粘贴字幕板
		{
			IDataObject dataObject;
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null || clipboardEventArgs.DataObject == null)
			{
				dataObject = ClipboardWrapper.GetDataObject();
			}
			else
			{
				dataObject = clipboardEventArgs.DataObject;
			}
			if (dataObject != null && dataObject.GetDataPresent(DragDropFormats.IMGObjectList))
			{
				return PasteLayerCommandCanExecute(Parameter);
			}
			if (PasteLayerCommandCanExecute(Parameter))
			{
				return true;
			}
			return PasteTextCommandCanExecute(Parameter);
		}

		private ModelCommand _PasteTextCommand;
		public ICommand PasteTextCommand
		{
			get { return _PasteTextCommand; }
		}

		/// <summary>
		/// The inserted text is always read from ClipboardWrapper.GetText, and it replaces the
		/// current text selection.
		/// </summary>
		private IInsertStringIntoTextLayerTitleCommand _PasteTextCmdGen(object Parameter)
		{
			IInsertStringIntoTextLayerTitleCommand cmd = CreateTitleCommand<IInsertStringIntoTextLayerTitleCommand>();
			if (cmd == null)
			{
				return cmd;
			}
			cmd.DeleteSelected = true;
			cmd.Text = ClipboardWrapper.GetText();
			return cmd;
		}

		private void PasteTextCommandExecute(object Parameter)
		{
            IInsertStringIntoTextLayerTitleCommand cmd = _PasteTextCmdGen(Parameter);
			if (cmd == null)
			{
				return;
			}
			CommandSequence.Execute(cmd);
		}

		/// <summary>
		/// Needs an active text input and text on the clipboard. It refuses when the data carries
		/// layers, so layer data is never inserted as text.
		/// </summary>
		protected virtual bool PasteTextCommandCanExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return false;
			}
			if (Adapter.Titler.GetSelectedInputId() == -1)
			{
				return false;
			}
			IDataObject dataObject;
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null || clipboardEventArgs.DataObject == null)
			{
				dataObject = ClipboardWrapper.GetDataObject();
			}
			else
			{
				dataObject = clipboardEventArgs.DataObject;
			}

			//判断是否为字幕板控件
			if (dataObject == null || dataObject.GetDataPresent(DragDropFormats.IMGObjectList))
			{
				return false;
			}
			if (ClipboardWrapper.ContainsText())
			{
				return true;
			}
			return false;
		}
        private string _lastLayerPasteXml;
        private bool _lastLayerPasteCanDo;

		private ModelCommand _PasteLayerCommand;
		public ICommand PasteLayerCommand
		{
			get { return _PasteLayerCommand; }
		}

		/// <summary>
		/// Returns null with imgData set to "" when there is no data, the IMGObjectList format is
		/// missing, or its data is not a string. Otherwise it returns a paste command carrying that
		/// string. PasteLayerCommandCanExecute uses it as a test.
		/// </summary>
		private IPasteXMLDataTitleCommand _PasteLayerCmdGen(object Parameter, out string imgData)
		{
			IDataObject dataObject;
			ClipboardEventArgs clipboardEventArgs = Parameter as ClipboardEventArgs;
			if (clipboardEventArgs == null || clipboardEventArgs.DataObject == null)
			{
				dataObject = ClipboardWrapper.GetDataObject();
			}
			else
			{
				dataObject = clipboardEventArgs.DataObject;
			}
			if (dataObject != null && dataObject.GetDataPresent(DragDropFormats.IMGObjectList))
			{
				imgData = DataObjectHelper.GetData(dataObject, DragDropFormats.IMGObjectList) as string;
				if (imgData == null)
				{
					imgData = "";
					return null;
				}
			}
			else
			{
				imgData = "";
				return null;
			}

            IPasteXMLDataTitleCommand cmd = CreateTitleCommand<IPasteXMLDataTitleCommand>();
            if (cmd != null)
            {
                cmd.XMLData = imgData;
            }
            return cmd;
		}

		/// <summary>
		/// Checks the layer limit with the recorded clipboard layer count before building the
		/// command.
		/// </summary>
		private void PasteLayerCommandExecute(object Parameter)
		{
			if (CheckMaxLayerLimit(_inClipboardLayersCount))
				return;
            string imgData;
            IPasteXMLDataTitleCommand cmd = _PasteLayerCmdGen(Parameter, out imgData);
            if (cmd != null)
            {
                this.CommandSequence.Execute(cmd);
            }
		}

		protected virtual bool PasteLayerCommandCanExecute(object Parameter)
		{
            string imgData;
            if (_PasteLayerCmdGen(Parameter, out imgData) == null)
            {
                return false;
            }
            return true;
		}

		#endregion Paste

		private ModelCommand _SelectLayerCommand;
		public ICommand SelectLayerCommand
		{
			get { return _SelectLayerCommand; }
		}
		/// <summary>
		/// Accepts only an int object id. The selection is replaced by that single object, because
		/// Toggle is false.
		/// </summary>
		private void SelectLayerCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			// Check for Parameter being of type int.
			if (Parameter is int)
			{
				int objectId = (int)Parameter;
				List<int> objIds = new List<int>();
				objIds.Add(objectId);

				ISelectObjectsTitleCommand cmd = CreateTitleCommand<ISelectObjectsTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				cmd.Toggle = false;
				cmd.ObjectIds = objIds;
				CommandSequence.Execute(cmd);
			}
		}

		private ModelCommand _SelectNextLayerCommand;
		public ICommand SelectNextLayerCommand
		{
			get { return _SelectNextLayerCommand; }
		}
		/// <summary>
		/// A true parameter steps to the next top-level layer and false to the previous one,
		/// wrapping at both ends. With nothing selected, the first top-level layer is chosen.
		/// </summary>
		private void SelectNextLayerCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (!(Parameter is bool))
			{
				return;
			}
			bool nextOrPrev = (bool)Parameter;
			int selectedObjId;
			int selectedObjTopLevelIndex;
			int nextOrPrevObjId;
			int nextOrPrevObjTopLevelIndex;
			if (SelectedLayers.Count == 0)
			{
				// No object Selected
				if (TopLevelLayers.Count == 0)
				{
					// No layer available
					return;
				}
				nextOrPrevObjId = TopLevelLayers[0];
				SelectLayerCommand.Execute(nextOrPrevObjId);
				return;
			}

			// Some object(s) Selected
			selectedObjId = Adapter.Titler.GetSelectedObject(0);
			// When the first selected object is not top level, its parents are followed up to the
			// top-level layer that contains it, and that layer is selected instead of stepping.
			// Reaching the scene stops without selecting.
			selectedObjTopLevelIndex = TopLevelLayers.IndexOf(selectedObjId);
			if (selectedObjTopLevelIndex == -1)
			{
				int scene = Adapter.Titler.GetScene();
				// Selected object not present in TopLevelLayers - either one of the
				// child layers has been selected, or nothing in this case
				while (TopLevelLayers.IndexOf(selectedObjId) == -1 && selectedObjId != scene)
				{
					selectedObjId = Adapter.Titler.GetParent(selectedObjId);
				}
				if (selectedObjId == scene)
				{
					return;
				}
				SelectLayerCommand.Execute(selectedObjId);
				return;
			}

			// Example with top-level layers [4, 7, 9]: next from 9 goes to index 3, wraps to 0 and
			// selects 4; previous from 4 goes to index -1, wraps to 2 and selects 9.
			if (nextOrPrev)
			{
				nextOrPrevObjTopLevelIndex = selectedObjTopLevelIndex + 1;
				if (nextOrPrevObjTopLevelIndex >= TopLevelLayers.Count)
				{
					nextOrPrevObjTopLevelIndex = 0;
				}
				nextOrPrevObjId = TopLevelLayers[nextOrPrevObjTopLevelIndex];
				SelectLayerCommand.Execute(nextOrPrevObjId);
				return;
			}
			// Prev
			nextOrPrevObjTopLevelIndex = selectedObjTopLevelIndex - 1;
			if (nextOrPrevObjTopLevelIndex < 0)
			{
				nextOrPrevObjTopLevelIndex = TopLevelLayers.Count - 1;
			}
			nextOrPrevObjId = TopLevelLayers[nextOrPrevObjTopLevelIndex];
			SelectLayerCommand.Execute(nextOrPrevObjId);
		}
		/// <summary>
		/// Needs at least two top-level layers and a mode that implements ISelectionMode.
		/// </summary>
		protected virtual bool SelectNextLayerCommandCanExecute(object Parameter)
		{
			if (TopLevelLayers.Count < 2)
				return false;
			if (!(Mode is ISelectionMode))
				return false;
			return true;
		}

		private ModelCommand _SelectAllLayersCommand;
		public ICommand SelectAllLayersCommand
		{
			get { return _SelectAllLayersCommand; }
		}
		/// <summary>
		/// In text editing with an active input this selects every letter of the text layer.
		/// Otherwise all top-level layers are selected, and the cached list itself is passed as the
		/// id list.
		/// </summary>
		private void SelectAllLayersCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if ((Mode is TextMode) && Adapter.Titler.GetSelectedInputId() != -1)
			{
				int lettersCnt = Adapter.Titler.TextLayer_GetLetterCount();
				ISelectTextLayerTextTitleCommand cmd = CreateTitleCommand<ISelectTextLayerTextTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				cmd.SelectStart = 0;
				cmd.SelectCount = lettersCnt;
				CommandSequence.Execute(cmd);
				return;
			}
			ISelectObjectsTitleCommand cmd2 = CreateTitleCommand<ISelectObjectsTitleCommand>();
			if (cmd2 == null)
			{
				return;
			}
			cmd2.Toggle = false;
			cmd2.ObjectIds = TopLevelLayers;
			CommandSequence.Execute(cmd2);
		}

		private ModelCommand _DeSelectAllLayersCommand;
		public ICommand DeSelectAllLayersCommand
		{
			get { return _DeSelectAllLayersCommand; }
		}
		private void DeSelectAllLayersCommandExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			IClearObjectSelectionTitleCommand cmd = CreateTitleCommand<IClearObjectSelectionTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			CommandSequence.Execute(cmd);
		}

		private ModelCommand _addTextLayerCmd;

		/// Add a text layer
		public ICommand AddTextLayerCommand { get { return _addTextLayerCmd; } }

		/// <summary>
		/// A Point parameter is taken as normalized screen coordinates from 0 to 1 and converted to
		/// world coordinates. Without one, a free spot is searched for. The layer limit allows one
		/// new layer.
		/// </summary>
		private void AddTextLayerExecute(object parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (CheckMaxLayerLimit(1))
				return;
			Point newLayerCoords;
			if (parameter is Point)
			{
				// Create a text layer at the mouse position
				newLayerCoords = ConvertScreenToWorldCoords((Point)parameter);
			}
			else
			{
				// Create a text layer at an empty space
				double startX = 0.0;
				double startY = 0.0;
				double stepX = 0.02;
				double stepY = -0.02;
				int objID = -1;
				// Probes along a diagonal from world (0, 0) in steps of (0.02, -0.02) until a
				// point with no object is found or either axis reaches 0.5. Example: the first
				// probe maps to screen (0.5, 0.5) and the second to (0.52, 0.52). If every probe
				// hits an object, the layer is placed at the world origin.
				while (startX < 0.5 && startY > -0.5)
				{
					Point ptScrn = ConvertWorldToScreenCoords(new Point(startX, startY));
					objID = Adapter.Titler.GetObject(ptScrn.X, ptScrn.Y);
					if (objID == -1)
						break;

					startX += stepX;
					startY += stepY;
				}
				if (objID == -1)
				{
					newLayerCoords = new Point(startX, startY);
				}
				else
				{
					newLayerCoords = new Point(0.0, 0.0);
				}
			}
			ICreateTextLayerTitleCommand cmd = CreateTitleCommand<ICreateTextLayerTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			if (String.IsNullOrEmpty(_defaultText))
			{
				_defaultText = "Your Text Here";
			}
			else
			{
				cmd.InitialText = _defaultText;
			}
			// The font comes from the font attributes model: its current size and family when
			// valid, otherwise its defaults. A null italic, bold or underline state is passed as
			// true. Without that model FontId stays -1, and alignment and flow are not set.
			IFontAttributesModel fontAttrsModel = this.FindRootModel().FindModel(typeof(IFontAttributesModel), true) as IFontAttributesModel;
            int fontId = -1;
            if (fontId == -1)
			{
				if (fontAttrsModel != null)
                {
					int fontSize = fontAttrsModel.IsFontSizeValid ? fontAttrsModel.FontSize : fontAttrsModel.DefaultFontSize;
					string fontFamily = fontAttrsModel.IsFontFamilyValid ? fontAttrsModel.FontFamily : fontAttrsModel.DefaultFontFamily;
					bool isItalic = fontAttrsModel.IsItalic ?? true;
					bool isBold = fontAttrsModel.IsBold ?? true;
					bool isUnderline = fontAttrsModel.IsUnderline ?? true;
                    fontId = Adapter.Titler.CreateTextFont(fontFamily, fontSize, isItalic, isBold, isUnderline, fontAttrsModel.IsStrikeThrough, true);
				}
				else
				{
					fontId = -1;
				}
			}
            if (fontAttrsModel != null)
            {
                cmd.TextAlignType = fontAttrsModel.TextAlignType;
                cmd.TextFlowType = fontAttrsModel.TextFlowType;
            }
            cmd.FontId = fontId;
			// With the media layers feature, the new layer takes the current look with a synced
			// fill colour; otherwise it gets a freshly created default look and no sync.
			if (IsTextLayerWithMediaSupported())
			{
				cmd.LookId = Adapter.Titler.CalculateCurrentLook();
				cmd.SyncFillColor = true;
			}
			else
			{
				cmd.LookId = Adapter.Titler.CreateDefaultLook();
				cmd.SyncFillColor = false;
			}
			cmd.PositionX = newLayerCoords.X;
			cmd.PositionY = newLayerCoords.Y;
			InlayHasKeyboardFocus = true;
			CommandSequence.Execute(cmd);
		}

		private ModelCommand _addShapeLayerCmd;

		/// Add a shape layer
		public ICommand AddShapeLayerCommand { get { return _addShapeLayerCmd; } }

		/// <summary>
		/// The parameter must be a ShapeTypes. The shape is created at the world origin with width
		/// and height 1.0, the current look and the translated shape layer name, after the limit
		/// check allows one new layer.
		/// </summary>
		private void AddShapeLayerExecute(object Parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (CheckMaxLayerLimit(1))
				return;
			if (!(Parameter is ShapeTypes))
			{
				return;
			}
			ShapeTypes shapeType = (ShapeTypes)Parameter;

			ICreateShapeLayerTitleCommand cmd = CreateTitleCommand<ICreateShapeLayerTitleCommand>();
			if (cmd == null)
			{
				return;
			}
			cmd.ShapeType = shapeType;
			cmd.LookId = Adapter.Titler.GetCurrentLook();
			cmd.PositionX = 0.0;
			cmd.PositionY = 0.0;
			cmd.Width = 1.0;
			cmd.Height = 1.0;
			cmd.LayerName = StringTranslator.GetString("Titler.ShapeLayer");
			CommandSequence.Execute(cmd);
		}

		private ModelCommand _textLayerSelectWordCommand;
		public ICommand TextLayerSelectWordCommand
		{
			get { return _textLayerSelectWordCommand; }
		}
		/// <summary>
		/// Selecting a word, a line or all text only works in TextMode; in any other mode these
		/// commands do nothing.
		/// </summary>
		private void TextLayerSelectWordExecute(object parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (Mode is TextMode)
			{
				ISelectTextLayerWordTitleCommand cmd = CreateTitleCommand<ISelectTextLayerWordTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				CommandSequence.Execute(cmd);
			}
		}

		private ModelCommand _textLayerSelectAllCommand;
		public ICommand TextLayerSelectAllCommand
		{
			get { return _textLayerSelectAllCommand; }
		}
		private void TextLayerSelectAllExecute(object parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (Mode is TextMode)
			{
				int lettersCnt = Adapter.Titler.TextLayer_GetLetterCount();
				ISelectTextLayerTextTitleCommand cmd = CreateTitleCommand<ISelectTextLayerTextTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				cmd.SelectStart = 0;
				cmd.SelectCount = lettersCnt;
				CommandSequence.Execute(cmd);
			}
		}

		private ModelCommand _textLayerSelectLineCommand;
		public ICommand TextLayerSelectLineCommand
		{
			get { return _textLayerSelectLineCommand; }
		}
		private void TextLayerSelectLineExecute(object parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (Mode is TextMode)
			{
				ISelectTextLayerLineTitleCommand cmd = CreateTitleCommand<ISelectTextLayerLineTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				CommandSequence.Execute(cmd);
			}
		}

		private ModelCommand _textLayerSelectCharCommand;
		public ICommand TextLayerSelectCharCommand
		{
			get { return _textLayerSelectCharCommand; }
		}
		/// <summary>
		/// Selects the single letter at the cursor. With the cursor on or past the last letter, the
		/// letter before it is selected. Example: with 5 letters, cursor 4 gives start 3 and cursor
		/// 2 gives start 2.
		/// </summary>
		private void TextLayerSelectCharExecute(object parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			if (Mode is TextMode)
			{
				int lettersCnt = Adapter.Titler.TextLayer_GetLetterCount();
				int pos = Adapter.Titler.TextLayer_GetCurrentCursor();
				int selectStart = pos >= (lettersCnt - 1) ? (pos - 1) : pos;
				ISelectTextLayerTextTitleCommand cmd = CreateTitleCommand<ISelectTextLayerTextTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				cmd.SelectStart = selectStart;
				cmd.SelectCount = 1;
				CommandSequence.Execute(cmd);
			}
		}

		/// <summary>
		/// Mirrors the titler's safe-area state. The setter also writes the toggle command's State
		/// so the bound control follows. It is updated from ShowSafeAreas notifications and from
		/// InitializeModel, not by executing the command.
		/// </summary>
		private bool _isSafeAreaShown = true;

		private bool IsSafeAreaShown
		{
			get { return _isSafeAreaShown; }
			set
			{
				_isSafeAreaShown = value;
				_SafeAreaCommand.State = value;
			}
		}

		private StateModelCommand _SafeAreaCommand;
		public ICommand SafeAreaCommand
		{
			get { return _SafeAreaCommand; }
		}

		/// <summary>
		/// Asks the titler to show all safe areas. The toggle state only changes when the resulting
		/// notification comes back through OnTitleChangedUIThread.
		/// </summary>
		private void SafeAreaCommandExecute(object parameter)
		{
			if (Adapter == null)
			{
				return;
			}
			Adapter.Titler.ShowSafeAreas(SafeAreaType.All);
		}

		/// <summary>
		/// Commits pending text edits when the current mode is TextMode; in any other mode nothing
		/// happens.
		/// </summary>
		public void CommitTextCommand()
		{
			if (Mode != null && Mode is TextMode)
			{
				((TextMode)Mode).CommitTextEdits();
			}
		}

		private ModelCommand _resolutionCommand;
		public ICommand ResolutionCommand
		{
			get
			{
				return _resolutionCommand;
			}
		}

		private bool _resolutionEditMode = false;
		private VideoFormat _videoFormat;

		/// <summary>
		/// Each execution flips ResolutionEditMode, which raises its change notification only on an
		/// actual change.
		/// </summary>
		private void ExecuteResolution(object parameter)
		{
			ResolutionEditMode = !ResolutionEditMode;
		}

		public bool ResolutionEditMode
		{
			get { return _resolutionEditMode; }
			set
			{
				if (value != _resolutionEditMode)
				{
					_resolutionEditMode = value;
					OnPropertyChanged("ResolutionEditMode");
				}
			}
		}

		/// <summary>
		/// Ignored when the format equals the current one. Otherwise a set-video-format command
		/// runs on the adapter's source object. The VideoFormat property is not written here;
		/// OnGetVideoFormat re-reads it, for example when UpdateDocument sees a resolution change
		/// on that source.
		/// </summary>
		public void UpdateVideoFormatCommand(VideoFormat videoFormat)
		{
			if (videoFormat == VideoFormat)
				return;
			if (Adapter == null)
			{
				return;
			}
			Braveren.TaltaNia.Commands.ISetVideoFormatCommand cmd = _cmdReg.CreateCommand<Braveren.TaltaNia.Commands.ISetVideoFormatCommand>();
			cmd.VideoFormat = videoFormat;
			cmd.SetObject(Adapter.SourceID);
            // Any exception thrown while the command executes is caught and discarded.
            try
            {
                CommandSequence.Execute(cmd);
            }
            catch { }
                
		}

		#endregion //input

		#region IResolutionSettings

        public VideoFormat GetInlayVideoFormat()
        {
            return VideoFormat;
        }

		/// <summary>
		/// Reads the format at time zero from the inlay, or takes the first preset when there is no
		/// inlay. The value then passes through the VideoFormat setter, which may reject it.
		/// </summary>
		private void OnGetVideoFormat()
		{
			VideoFormat vf;
			if (M_Inlay != null)
			{
				vf = M_Inlay.GetVideoSourceInfo(new MTime(0.0)).VideoFormat;
			}
			else
			{
				vf = VideoFormatPresets.Presets[0].VideoSourceInfo.VideoFormat;
			}

			VideoFormat = vf;
		}

		/// <summary>
		/// Ignores an equal value. On a change it raises the VideoFormat and FrameRate
		/// notifications and VideoFormatChanged, sets player quality from the pixel width, and asks
		/// the inlay to update its aspect ratio.
		/// </summary>
		public VideoFormat VideoFormat
		{
			get
			{
				return _videoFormat;
			}
			private set
			{
				if (_videoFormat == value)
				{
					return;
				}
                // A format missing pixel width, height or aspect is rejected, and the previous
                // format stays in place.
                if(!value.PixelX.HasValue || !value.PixelY.HasValue || !value.PixelAspect.HasValue)
                {
                    return ;
                }
				_videoFormat = value;
				OnPropertyChanged("VideoFormat");
				OnPropertyChanged("FrameRate");
				if (VideoFormatChanged != null)
				{
					VideoFormatChanged(this, _videoFormat);
				}
				UpdatePlayerQuality((int)value.PixelX.Value);
				if (M_Inlay != null)
				{
					M_Inlay.UpdateAspectRatio();
				}
			}
		}

		/// <summary>
		/// Widths above 1280 force display quality off while the runtime is not at full display
		/// quality or processing quality is not off; every other case forces full quality. Example:
		/// 1920 with DQ_Full and processing Off gives DQ_Full, 1920 with a lower display quality
		/// gives Off, and 1280 always gives DQ_Full. Without a player, or with a width of zero or
		/// less, nothing changes.
		/// </summary>
		private void UpdatePlayerQuality(int resolutionX)
		{
			if (Player == null)
			{
				return;
			}
			if (resolutionX <= 0)
			{
				return;
			}
			IRuntime rt = PublicInterface.Get(typeof(IRuntime)) as IRuntime;
			if (rt != null && resolutionX > 1280 && (rt.DisplayQuality != RTDisplayQuality.DQ_Full || rt.ProcessingQuality != RTProcessingQuality.Off))
			{
				Player.ForceDisplayQuality = RTDisplayQuality.Off;
				return;
			}
			Player.ForceDisplayQuality = RTDisplayQuality.DQ_Full;
		}

		/// <summary>
		/// Returns 1 divided by the frame length. Example: a frame length of 0.04 gives 25. An
		/// unassigned or non-positive frame length gives 29.97.
		/// </summary>
		public double FrameRate
		{
			get
			{
				VideoFormat vf = VideoFormat;
				if (vf.FrameLength.IsAssigned && VideoFormat.FrameLength > (MTime)0.0)
				{
					return (double)((MTime)1.0 / VideoFormat.FrameLength);
				}
				return 29.97;
			}
		}
		#endregion

		#region LayerSupport

		private IList<int> _topLevelLayers = null;
		/// <summary>
		/// Fetched from the titler on first read; after that UpdateLayers replaces it. It stays
		/// null while there is no adapter, because UpdateLayers returns early.
		/// </summary>
		public IList<int> TopLevelLayers
		{
			get
			{
				if (_topLevelLayers == null)
				{
					UpdateLayers();
				}
				return _topLevelLayers;
			}
			internal set
			{
				_topLevelLayers = value;
			}
		}

		public string GetLayerName(int ID)
		{
			if (Adapter == null)
			{
				return string.Empty;
			}

			return Adapter.Titler.GetObjectName(ID);
		}

		private List<int> _selectedLayers = new List<int>();
		/// <summary>
		/// RefreshSelectedLayers clears and refills this same list instance, so those updates raise
		/// no SelectedLayers change notification.
		/// </summary>
		public List<int> SelectedLayers
		{
			get { return _selectedLayers; }
			internal set
			{
				_selectedLayers = value;
				OnPropertyChanged("SelectedLayers");
			}
		}

        /// <summary>
        /// Raised by RaiseDoneSelecting when a click selection finishes or needs no change.
        /// </summary>
        public event Action DoneSelectingLayers;

		private bool _inlayerHasKeyboardFocus;
		public bool InlayHasKeyboardFocus
		{
			get { return _inlayerHasKeyboardFocus; }
			set
			{
				_inlayerHasKeyboardFocus = value;
				OnPropertyChanged("InlayHasKeyboardFocus");
			}
		}
        /// <summary>
        /// Depends only on the enhanced multi-layer feature. IsGroupingSupported reuses it for the
        /// grouping commands.
        /// </summary>
        public Visibility GroupingMenuItemVisibility
        {
            get
            {
                if (!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.ePixieFtr_EnhancedMultiLayer))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        private bool _enableGroupSupport;
        public bool EnableGroupSupport
        {
            get { return _enableGroupSupport; }
            internal set
            {
                _enableGroupSupport = value;
                OnPropertyChanged("EnableGroupSupport");
            }
        }
		private string _defaultText;

		private bool IsGroupingSupported()
		{
			return GroupingMenuItemVisibility == Visibility.Visible;
		}

		/// <summary>
		/// EnableGroupSupport becomes true when any of group, ungroup or regroup could run now.
		/// RefreshCmdCanExec calls this after refreshing those commands.
		/// </summary>
		private void UpdateGroupSupport()
		{
			if (GroupCommandCanExecute(null) || UngroupCommandCanExecute(null) || RegroupCommandCanExecute(null))
			{
				EnableGroupSupport = true;
				return;
			}
			EnableGroupSupport = false;
		}

		/// <summary>
		/// Returns true to block the action. Without the unlimited-layers feature it blocks when
		/// the current layers plus the new ones exceed _max_layers_allowed, showing a message, and
		/// it blocks silently when there is no adapter. Example: 7 layers plus 2 is 9, which is
		/// blocked; 6 plus 2 is 8, which is allowed. With the feature on it never blocks.
		/// </summary>
		private bool CheckMaxLayerLimit(int createLayerCount)
		{
			if (!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.ePixieFtr_UnlimitedTitleLayers))
			{
				if (Adapter == null)
				{
					return true;
				}
				if (Adapter.Titler.GetLayerCount() + createLayerCount > _max_layers_allowed)
				{
					string message = StringTranslator.GetString("Titler.MaxLayerLimit");
					string caption = StringTranslator.GetString("Titler.MaxLayerLimitCaption");
					BraverenMessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.OK);
					return true;
				}
			}
			return false;
		}

		#endregion

		/// <summary>
		/// Computed by RefreshSelectedLayers. It gates the group, align and order commands.
		/// </summary>
		private bool _doSelectedLayersHaveSameParent;
		private bool _docInitialized;
		/// <summary>
		/// Asset type ids looked up once in the constructor. The drag-and-drop helpers compare
		/// dropped records against them.
		/// </summary>
		private uint _titleMotionAssetType;
		private uint _titleLookAssetType;
		private uint _pictureAssetType;
		private uint _videoAssetType;
		private uint _overlaysAssetType;
		/// <summary>
		/// The last pointer position in normalized screen coordinates. New modes start from it, and
		/// SelectLayersAtCurrentMousePoint hit-tests with it.
		/// </summary>
		private Point _lastNormPoint = new Point(0.0, 0.0);


		#region Constructor/Destructor Members

		/// <summary>
		/// Shared by all instances: incremented in the constructor and decremented in Shutdown.
		/// </summary>
		private static UInt32 _numberOfInstances = 0;

		/// <summary>
		/// Creates and nests the inlay model and mirrors its properties, wires every command to its
		/// execute and can-execute pair, and starts in selection mode at the origin. It then loads
		/// AltAdjustMode, the default text and the asset type ids.
		/// </summary>
		public IMGPlayerModel()
		{
			++_numberOfInstances;
			M_Inlay = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
            M_Inlay.EnableDoubleClick = false;
			this.AddNestedModel(M_Inlay);
			M_Inlay.PropertyChanged += InlayChanged;
			_GroupCommand = new ModelCommand(GroupCommandExecute, GroupCommandCanExecute);
			_UngroupCommand = new ModelCommand(UngroupCommandExecute, UngroupCommandCanExecute);
			_RegroupCommand = new ModelCommand(RegroupCommandExecute, RegroupCommandCanExecute);
			_AlignCommand = new ModelCommand(AlignCommandExecute, AlignCommandCanExecute);
			_SpaceCommand = new ModelCommand(SpaceCommandExecute, SpaceCommandCanExecute);
			_PositionCommand = new ModelCommand(PositionCommandExecute, PositionCommandCanExecute);
			_OrderCommand = new ModelCommand(OrderCommandExecute, OrderCommandCanExecute);
			_CutCommand = new ModelCommand(CutCommandExecute, CutCommandCanExecute);
			_CutLayerCommand = new ModelCommand(CutLayerCommandExecute, CutLayerCommandCanExecute);
			_CutTextCommand = new ModelCommand(CutTextCommandExecute, CutTextCommandCanExecute);
			_CopyCommand = new ModelCommand(CopyCommandExecute, CopyCommandCanExecute);
			_CopyLayerCommand = new ModelCommand(CopyLayerCommandExecute, CopyLayerCommandCanExecute);
			_CopyTextCommand = new ModelCommand(CopyTextCommandExecute, CopyTextCommandCanExecute);
			_DeleteTextCommand = new ModelCommand(DeleteTextCommandExecute, DeleteCommandCanExecute);
			_DeleteLayerCommand = new ModelCommand(DeleteLayerCommandExecute, DeleteLayerCommandCanExecute);
			_PasteCommand = new ModelCommand(PasteCommandExecute, PasteCommandCanExecute);
			_PasteLayerCommand = new ModelCommand(PasteLayerCommandExecute, PasteLayerCommandCanExecute);
			_PasteTextCommand = new ModelCommand(PasteTextCommandExecute, PasteTextCommandCanExecute);
			_SelectLayerCommand = new ModelCommand(SelectLayerCommandExecute, null);
			_SelectNextLayerCommand = new ModelCommand(SelectNextLayerCommandExecute, SelectNextLayerCommandCanExecute);
			_SelectAllLayersCommand = new ModelCommand(SelectAllLayersCommandExecute, null);
			_DeSelectAllLayersCommand = new ModelCommand(DeSelectAllLayersCommandExecute, null);
			_addTextLayerCmd = new ModelCommand(AddTextLayerExecute, null);
			_addShapeLayerCmd = new ModelCommand(AddShapeLayerExecute, null);
			_textLayerSelectWordCommand = new ModelCommand(TextLayerSelectWordExecute, null);
			_textLayerSelectAllCommand = new ModelCommand(TextLayerSelectAllExecute, null);
			_textLayerSelectLineCommand = new ModelCommand(TextLayerSelectLineExecute, null);
			_textLayerSelectCharCommand = new ModelCommand(TextLayerSelectCharExecute, null);
			_SafeAreaCommand = new StateModelCommand(SafeAreaCommandExecute, null, IsSafeAreaShown);
			_resolutionCommand = new ModelCommand(ExecuteResolution, null);
			Mode = new SelectionMode(this, new Point(0.0, 0.0), -1, MouseFeedbackTypes.None);

			ISettings settings = PublicInterface.Get<ISettings>();
			if (settings != null)
			{
				AltAdjustMode = settings.ReadSettingBool("IMGPlayerModel", "AltAdjustMode", true);
			}
			_defaultText= StringTranslator.GetString("TitleEditor.TextLayer.DefaultText");

			_titleMotionAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleMotion);
			_titleLookAssetType = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook);
			_pictureAssetType = AssetDbHelper.GetTypeId("Picture");
			_videoAssetType = AssetDbHelper.GetTypeId("Video");
			_overlaysAssetType = AssetDbHelper.GetTypeId("Overlays");

			// Started last, so the worker thread runs from construction until Shutdown joins it.
			_openPlayerThread = new Thread(PlayerThread);
			_openPlayerThread.Start();
		}

        public override string Description
        {
            get { return "Title Player Model"; }
        }

		/// <summary>
		/// Order matters. The flag is set and the worker joined first, so no queued open can run
		/// afterwards; the join returns once the thread sees the flag on its next 10 ms check. Then
		/// the player and titler are closed, listeners told, the base shut down, the inlay unloaded
		/// and unsubscribed, the setting saved and the mode exited.
		/// </summary>
		public override bool Shutdown()
		{
			_isShutDown = true;
			_openPlayerThread.Join();

			_ClosePlayer();

			--_numberOfInstances;

			if (PlayerStatusChanged != null)
			{
				PlayerStatusChanged(this, false, null);
			}
			base.Shutdown();

			if (M_Inlay != null)
			{
				M_Inlay.Unload();
				M_Inlay.PropertyChanged -= InlayChanged;
			}
			if (Player != null)
			{
				Player = null;
			}

			ISettings settings = PublicInterface.Get<ISettings>();
			if (settings != null)
			{
				settings.WriteSettingBool("IMGPlayerModel", "AltAdjustMode", AltAdjustMode);
			}

			ExitMode();

			MemDebug.ShouldCollect(this, "TitleEditorModel", typeof(IMGPlayerModel).Name + " Model");
			return true;
		}
		#endregion

		#region Select Multiple Layers

		/// <summary>
		/// Selects with the last pointer position. Clicking an empty spot clears the selection, or
		/// only raises the done event when nothing was selected. Clicking an already selected
		/// object raises done at once. Otherwise a zero-size region selection runs at the point.
		/// </summary>
		public void SelectLayersAtCurrentMousePoint()
		{
			if (Adapter == null)
			{
				return;
			}
			bool IsCtrlOrShiftDown =
				Keyboard.Modifiers == ModifierKeys.Control ||
				Keyboard.Modifiers == ModifierKeys.Shift;
			int objId = Adapter.Titler.GetObject(_lastNormPoint.X, _lastNormPoint.Y);
			if (objId == -1)
			{
				// Selection failure - deselect all selected layers
				if (SelectedLayers.Count == 0)
				{
					RaiseDoneSelecting();
					return;
				}
				IClearObjectSelectionTitleCommand cmd = CreateTitleCommand<IClearObjectSelectionTitleCommand>();
				if (cmd == null)
				{
					return;
				}
				// For executed commands the done event is deferred. RefreshSelectedLayers raises
				// it on its next run, once the selection has been re-read.
				_raiseSelectDoneEvent = true;
				CommandSequence.Execute(cmd);
				return;
			}

			if (SelectedLayers.Contains(objId))
			{
				// The object is already selected
				RaiseDoneSelecting();
				return;
			}
			ISelectRegionTitleCommand cmd2 = CreateTitleCommand<ISelectRegionTitleCommand>();
			if (cmd2 == null)
			{
				return;
			}
			cmd2.Left = _lastNormPoint.X;
			cmd2.Top = _lastNormPoint.Y;
			cmd2.Width = 0.0;
			cmd2.Height = 0.0;
			cmd2.Toggle = false;
			// Toggle is used only when exactly Control or exactly Shift is held, because the
			// comparison is an equality; Ctrl+Shift together replaces the selection.
			if (IsCtrlOrShiftDown)
			{
				cmd2.Toggle = true;
			}
			_raiseSelectDoneEvent = true;
			CommandSequence.Execute(cmd2);
		}

		/// <summary>
		/// Set when a selection command is issued and cleared by RaiseDoneSelecting.
		/// </summary>
		private bool _raiseSelectDoneEvent;

		private void RaiseDoneSelecting()
		{
			if (DoneSelectingLayers != null)
			{
				DoneSelectingLayers();
			}
			_raiseSelectDoneEvent = false;
		}

		#endregion //Select Multiple Layers

		#region coords
		/// <summary>
		/// In screen mode the result runs from 0 to 1 with y pointing down. In world mode the
		/// origin is at the centre, y points up and the range is -0.5 to 0.5. Example with a 200 by
		/// 100 inlay and point (50, 25): screen gives (0.25, 0.25) and world gives (-0.25, 0.25).
		/// An empty size gives the centre or the origin.
		/// </summary>
		internal Point NormalizeXY(Point Position, NormalizeTypes NormalizeType)
		{
			switch (NormalizeType)
			{
				case NormalizeTypes.screen:
					if (InlaySize == Size.Empty)
					{
						return new Point(.5, .5);
					}
					else
					{
						double x = (Position.X / InlaySize.Width);
						double y = (Position.Y / InlaySize.Height);
						return new Point(x, y);
					}

				case NormalizeTypes.world:
					if (InlaySize == Size.Empty)
					{
						return new Point(0, 0);
					}
					else
					{
						double wx = (Position.X / InlaySize.Width);
						double wy = ((-Position.Y + InlaySize.Height) / InlaySize.Height);
						return new Point(wx - 0.5, wy - 0.5);
					}
				default:
					throw new InvalidEnumArgumentException("non-supported enum value recieved: " + NormalizeType);
			}
		}

		/// <summary>
		/// The inverse of the world mapping. Example: world (0.02, -0.02) becomes screen (0.52,
		/// 0.52). Points outside -0.5 to 0.5 map to the screen centre.
		/// </summary>
		private Point ConvertWorldToScreenCoords(Point World)
		{
			// Preconditions
			if (World.X < -0.5 || World.X > 0.5 || World.Y < -0.5 || World.Y > 0.5)
			{
				return new Point(0.5, 0.5);
			}

			double x = World.X + 0.5;
			double y = -World.Y + 1.0 - 0.5;
			return new Point(x, y);
		}

		/// <summary>
		/// Example: screen (0.75, 0.25) becomes world (0.25, 0.25). Points outside 0 to 1 map to
		/// the world origin.
		/// </summary>
		private Point ConvertScreenToWorldCoords(Point Screen)
		{
			// Preconditions
			if (Screen.X < 0.0 || Screen.X > 1.0 || Screen.Y < 0.0 || Screen.Y > 1.0)
			{
				return new Point(0.0, 0.0);
			}

			double x = Screen.X - 0.5;
			double y = -Screen.Y + 0.5;
			return new Point(x, y);
		}
		#endregion

		#region callback
		/// <summary>
		/// Flags are collected across every notification in the batch, and the refresh runs once in
		/// a fixed order: layer list, then selection, then can-execute states, then the mode
		/// switch. A SceneChange re-initializes the model immediately, inside the loop.
		/// </summary>
		public override void OnTitleChangedUIThread(Braveren.TaltaNia.TitleChangedEventArgs changedArgs)
		{
			base.OnTitleChangedUIThread(changedArgs);

			bool refreshSelectedLayers = false;
			bool refreshTextSelected = false;
			bool refreshLayerList = false;
			foreach (TitleChangedInfo ts in changedArgs.ChangedObjectIds)
			{
				switch (ts.type)
				{
					case Braveren.TaltaNia.TitlerNotificationTypes.SceneChange: // something happened to the input
						InitializeModel();
						break;

                    case Braveren.TaltaNia.TitlerNotificationTypes.ParameterChange:
						if (IsObjectLayerType(ts.ObjectId1))
						{
							refreshSelectedLayers = true;
							refreshTextSelected = true;
						}
                        UpdateTextSelected();
                        break;

                    // A selection change with the parameter "input" only concerns the text input,
                    // so it refreshes text state but not the layer selection.
                    case Braveren.TaltaNia.TitlerNotificationTypes.SelectSet:
						if (ts.Parameter != "input")
						{
							refreshSelectedLayers = true;
						}
						refreshTextSelected = true;
                        UpdateTextSelected();
                        break;

					case Braveren.TaltaNia.TitlerNotificationTypes.ObjectAdded:
						if (IsObjectLayerType(ts.ObjectId1))
						{
							refreshLayerList = true;
						}
						break;

					case Braveren.TaltaNia.TitlerNotificationTypes.LayersChange:
						if (ts.Parameter == "layers") // Something happens only in the layers.
						{
							refreshLayerList = true;
						}
						break;

					case Braveren.TaltaNia.TitlerNotificationTypes.ObjectsCreated:
						refreshLayerList = true;
						break;

					case Braveren.TaltaNia.TitlerNotificationTypes.ShowSafeAreas:
						IsSafeAreaShown = (ts.ObjectId1 != 0);
						break;

                    case Braveren.TaltaNia.TitlerNotificationTypes.LookCurrent:
                        break;

                    case Braveren.TaltaNia.TitlerNotificationTypes.TextChange:
                        break;

                    case Braveren.TaltaNia.TitlerNotificationTypes.FontCurrent:
                        break;
					case Braveren.TaltaNia.TitlerNotificationTypes.BackgroundChange:
						break;
				}
			}

			// The layer list is rebuilt before the selection is refreshed, so can-execute checks
			// see both up to date.
			if (refreshLayerList)
			{
				UpdateLayers();
			}

			if (refreshSelectedLayers)
			{
				RefreshSelectedLayers();
			}

			if (refreshLayerList || refreshSelectedLayers)
			{
				RefreshCmdCanExec();
			}

			// Leaves text editing when no input is selected any more. When a text input is
			// selected together with a selection change, it enters TextMode or moves TextMode to
			// the new layer.
			if (refreshTextSelected && Adapter != null)
			{
				int textLayerId = Adapter.Titler.GetSelectedInputId();
				if ((Mode is TextMode) && (textLayerId == -1))
				{
					ExitMode();
					Mode = new SelectionMode(this, _lastNormPoint, -1, MouseFeedbackTypes.None);
				}
				else if (textLayerId != -1 && refreshSelectedLayers)
				{
					if ((!(Mode is TextMode)) || (Mode is TextMode) && textLayerId != Mode.ID)
					{
						ExitMode();
						Mode = new TextMode(this, _lastNormPoint, textLayerId, MouseFeedbackTypes.Input, true);
					}
				}
			}
		}

		/// <summary>
		/// Clears both layer lists in place, drops keyboard focus and returns to selection mode at
		/// the last pointer position.
		/// </summary>
		public override void ResetModel()
		{
			SelectedLayers.Clear();
			if (TopLevelLayers != null)
			{
				TopLevelLayers.Clear();
			}
			InlayHasKeyboardFocus = false;
			ExitMode();
			Mode = new SelectionMode(this, _lastNormPoint, -1, MouseFeedbackTypes.None);
		}

		/// <summary>
		/// Brings the cached layers, the command states and the video format up to date, then picks
		/// the starting mode.
		/// </summary>
		public override void InitializeModel()
		{
			if (Adapter == null)
			{
				return;
			}

			RefreshSelectedLayers();
			UpdateLayers();
			UpdateTextSelected();
			RefreshCmdCanExec();
			OnGetVideoFormat();

			bool editMode = (Adapter.Titler.GetIMGMode() == IMGMode.Edit);
			bool noSelectObj = (Adapter.Titler.GetSelectedObjectCount() == 0);
			bool initedModelForSameTitle = _docInitialized && (Adapter.SourceID == _sourceID);
			// A first run, edit mode with nothing selected, or a different source than last time
			// enters TextMode on the first top-level text layer and focuses the inlay. If there is
			// no text layer, the mode is left as it is.
			if (!_docInitialized || (editMode && noSelectObj) || (!initedModelForSameTitle))
			{
				// We are yet to initialize
				
				// Find the first text layer to enter text editing mode
				foreach (int layerId in TopLevelLayers)
				{
					if (Adapter.Titler.GetObjectType(layerId) == TitlerObjectTypes.Text)
					{
						ExitMode();
						Mode = new TextMode(this, new Point(0.0, 0.0), layerId, MouseFeedbackTypes.Input, true);
						InlayHasKeyboardFocus = true;
						break;
					}
				}
			}
			else
			{
				//check to see if a text layer is already selected. if its already selected,
                //then ignore this. if switching from another layer to text layer, then select
                //text layer
				int selInputId = Adapter.Titler.GetSelectedInputId();
				// Otherwise the mode only changes when it does not already edit the selected
				// input: it switches to TextMode on that input, or to selection mode when none is
				// selected.
				if (selInputId == -1 || !(Mode is TextMode && Mode.ID == selInputId))
				{
					ExitMode();
					if (selInputId != -1)
					{
						Mode = new TextMode(this, _lastNormPoint, selInputId, MouseFeedbackTypes.Input, true);
						InlayHasKeyboardFocus = true;
					}
					else
					{
						Mode = new SelectionMode(this, _lastNormPoint, -1, MouseFeedbackTypes.None);
					}
				}
			}

			// Records the safe-area state and the source, so the next call can tell whether it is
			// dealing with the same title.
			IsSafeAreaShown = (Adapter.Titler.AreSafeAreasShown() != SafeAreaType.eSafeAreaOff);
			_sourceID = Adapter.SourceID;
			_docInitialized = true;
        }

		/// <summary>
		/// Forces the full initialization branch on the next InitializeModel.
		/// </summary>
		public override void OnDocumentSet()
		{
			_docInitialized = false;
		}

		protected override void ForceDocumentUpdate()
		{
			UpdateDocument();
		}

		/// <summary>
		/// Resolution and frame-rate changes are skipped here; every other document change
		/// refreshes the document.
		/// </summary>
		public override void OnDocumentChangedUIThread(IDocument NewDocument, DocumentChangedEventArgs changedArgs)
		{
			base.OnDocumentChangedUIThread(NewDocument, changedArgs);
			if (changedArgs.ChangeType == DocumentChangeType.OBJECT_RESOLUTION_CHANGED ||
                    changedArgs.ChangeType == DocumentChangeType.OBJECT_VIDEO_FRAME_RATE_CHANGED)
			{ // this change doesn't apply because the title is being edited through a different object
				return;
			}

			UpdateDocument();
		}

		/// <summary>
		/// Refreshes the document and re-reads the video format once if any reported change is a
		/// resolution change on the adapter's source.
		/// </summary>
		private void UpdateDocument()
		{
			if (Document != null)
			{
				IList<ObjectChangedInfo> ids = Document.Refresh();
				if (Adapter != null)
				{
					foreach (ObjectChangedInfo ob in ids)
					{
						if (ob.ChangeType == ObjectChangeType.eOCT_OBJECT_RESOLUTION_CHANGED && ob.ObjectId == Adapter.SourceID)
						{
							OnGetVideoFormat();
							break;
						}
					}
				}
			}
		}
		#endregion

		#region Mouse, Keyboard and Control Coordinate Handling

		/// <summary>
		/// NormalizeXY divides pointer positions by this size, so it must be in the same units as
		/// the positions given to the mouse commands.
		/// </summary>
		public void UpdateInlaySizeCommand(double x, double y)
		{
			InlaySize = new Size(x, y);
		}

		/// <summary>
		/// Gives the inlay focus, normalizes the point, asks the titler for the feedback type and
		/// the object under it, and then rebuilds the mode if needed before passing the press on.
		/// </summary>
		public virtual void MouseButtonDownCommand(Point Position, int ClickCount)
		{
			if (Adapter == null)
			{
				return;
			}

			InlayHasKeyboardFocus = true;
			
			// Clicking during playback with natural-position rendering off pauses first and turns
			// natural-position rendering back on.
			if (IsPlaying && !Adapter.Titler.GetRenderNaturalPosition())
			{
				Pause();
				Adapter.Titler.SetRenderNaturalPosition(true, true);
			}

			_lastNormPoint = NormalizeXY(Position, NormalizeTypes.screen);
			MouseFeedbackTypes mouseFeedbackType = Adapter.Titler.GetMouseFeedbackType(_lastNormPoint.X, _lastNormPoint.Y, 0.0, 0.0);
			int objId = Adapter.Titler.GetObject(_lastNormPoint.X, _lastNormPoint.Y);
			ResDebug.wPrintf(RD.User, RD.Info, "mouse down, object id = " + objId + "\n");
			IMotionAttributesModel motionAttrsModel = this.FindRootModel().FindModel(typeof(IMotionAttributesModel), true) as IMotionAttributesModel;
			// The motion model's position, aligned to a frame, as a fraction of the motion
			// duration. Example: position 1.0 and duration 4.0 give 0.25. Without a motion model
			// the value is 0.
			double time = (motionAttrsModel == null) ? 0.0 : (double)(new MTime(motionAttrsModel.Position).Align(motionAttrsModel.FrameLength) / motionAttrsModel.Duration);
			HandleMode hm = Mode as HandleMode;
			if (hm != null)
			{
				hm.Time = time;
			}
			// The mode is rebuilt when the object, the feedback type or AltAdjustMode has changed.
			// Otherwise the current mode keeps handling the press.
			if (Mode.ID != objId || Mode.MouseFeedBackType != mouseFeedbackType || _isModeDirty)
			{
				ResDebug.wPrintf(RD.User, RD.Info, "feedback type on mousedown = " + mouseFeedbackType.ToString() + "\n");
				ExitMode();
				_isModeDirty = false;
				// Scale, edge and rotate handles get a HandleMode with false, and shear and curve
				// handles get one with true. Input gets TextMode and None gets SelectionMode.
				// Unknown types are logged and fall back to SelectionMode.
				switch (mouseFeedbackType)
				{
					case MouseFeedbackTypes.Handle_ScaleLT:
					case MouseFeedbackTypes.Handle_ScaleCT:
					case MouseFeedbackTypes.Handle_ScaleRT:
					case MouseFeedbackTypes.Handle_ScaleRC:
					case MouseFeedbackTypes.Handle_ScaleRB:
					case MouseFeedbackTypes.Handle_ScaleCB:
					case MouseFeedbackTypes.Handle_ScaleLB:
					case MouseFeedbackTypes.Handle_ScaleLC:
					case MouseFeedbackTypes.eCursorShapeHandleTop:
					case MouseFeedbackTypes.eCursorShapeHandleBottom:
					case MouseFeedbackTypes.Handle_Rotate:
						{
							Mode = new HandleMode(this, false, AltAdjustMode, _lastNormPoint, objId, mouseFeedbackType, time);
							break;
						}
					case MouseFeedbackTypes.Handle_Shear:
					case MouseFeedbackTypes.eCursorShapeCurveLeft:
					case MouseFeedbackTypes.eCursorShapeCurveRight:
						{
							Mode = new HandleMode(this, true, AltAdjustMode, _lastNormPoint, objId, mouseFeedbackType, time);
							break;
						}
					case MouseFeedbackTypes.Input:
						{
							Mode = new TextMode(this, _lastNormPoint, objId, mouseFeedbackType, false);
							break;
						}
					case MouseFeedbackTypes.None:
						{
							Mode = new SelectionMode(this, _lastNormPoint, objId, mouseFeedbackType);
							break;
						}
					default:
						{
							string MSG = "TitlePlayerModel::MouseMove - unsupported mouse feed back type encountered: " + mouseFeedbackType.ToString();
							ResDebug.wPrintf(RD.User, RD.Error, MSG + "\n");
							Mode = new SelectionMode(this, _lastNormPoint, objId, MouseFeedbackTypes.None);
							break;
						}
				}
			}
			Mode.OnMouseDown(_lastNormPoint, ClickCount);
		}

		/// <summary>
		/// Clamps the point into 0 to 1 before passing it on.
		/// </summary>
		public virtual void MouseMoveCommand(Point Position)
		{
			_lastNormPoint = NormalizeXY(Position, NormalizeTypes.screen);
			if (Adapter == null && Mode != null)
			{
				return;
			}
			_lastNormPoint = BoundsCheck(_lastNormPoint);
			// Remembered so that MouseButtonUpCommand can release at the last inside point when
			// the button is released outside the inlay.
			_lastInsidePoint = _lastNormPoint;

			Mode.OnMouseMove(_lastNormPoint);
		}

		private Point _lastInsidePoint = new Point(0.0, 0.0);

		/// <summary>
		/// Clamps like a move. With outside set, the release goes to the last inside point and the
		/// cursor resets to Arrow.
		/// </summary>
		public virtual void MouseButtonUpCommand(Point Position, bool outside = false)
		{
			_lastNormPoint = NormalizeXY(Position, NormalizeTypes.screen);
			if (Adapter == null && Mode != null)
			{
				return;
			}
			_lastNormPoint = BoundsCheck(_lastNormPoint);
			// The clamped point is computed here but not used in the outside case.
			if (outside)
			{
				Mode.OnMouseUp(_lastInsidePoint);
				Cursor = Cursors.Arrow;
			}
			else
			{
				Mode.OnMouseUp(_lastNormPoint);
			}
		}

		/// <summary>
		/// Each axis is clamped into 0 to 1 on the local copy of the point. Example: (1.3, -0.2)
		/// becomes (1.0, 0.0).
		/// </summary>
		private Point BoundsCheck(Point Position)
		{
			if (Position.X > 1.0)
			{
				Position.X = 1.0;
			}
			else if (Position.X < 0.0)
			{
				Position.X = 0.0;
			}
			if (Position.Y > 1.0)
			{
				Position.Y = 1.0;
			}
			else if (Position.Y < 0.0)
			{
				Position.Y = 0.0;
			}
			return Position;
		}

		/// <summary>
		/// Passes keys to the current mode once CanInput allows it.
		/// </summary>
		public virtual void KeyDownCommand(Key Key, Key SystemKey, ModifierKeys Modifiers, bool IsRepeatedKey)
		{
			if (Adapter == null && Mode != null)
			{
				return;
			}

			if (!CanInput)
			{
				return;
			}

			// A first Ctrl+T press, not a repeat, turns natural-position rendering off; releasing
			// T with any modifiers turns it back on through SetNaturalPositionCommand. Holding
			// Ctrl+T therefore shows the title away from its natural position.
			if ((Key == Key.T) && (Modifiers == ModifierKeys.Control) && !IsRepeatedKey)
			{
				LeaveNaturalPositionCommand();
			}

			Mode.OnKeyDown(Key, SystemKey, Modifiers);
		}

		public virtual void KeyUpCommand(Key Key, Key SystemKey, ModifierKeys Modifiers)
		{
			if (Adapter == null && Mode != null)
			{
				return;
			}

			if (!CanInput)
			{
				return;
			}

			// Runs on every T release, before the mode receives the key.
			if (Key == Key.T)
			{
				SetNaturalPositionCommand();
			}

			Mode.OnKeyUp(Key, SystemKey, Modifiers);
		}

		public bool IsInEdit()
		{
			if (Adapter == null && Mode != null)
			{
				return false;
			}
			return Mode.IsInEdit;
		}

		public virtual void TextCompositionInputCommand(string Text)
		{
			if (Adapter == null || Text == null || Mode == null)
			{
				return;
			}

			if (!CanInput)
			{
				return;
			}

			Mode.OnTextCompositionInput(Text);
		}

		/// <summary>
		/// Lets a subscriber adjust the point by reference and veto it through the return value.
		/// Without a subscriber the point is unchanged and the result is true.
		/// </summary>
		public event PreDealPointDelegate PreDealPointEvent;
		public bool PreDealPoint(ref Point pt)
		{
			if (PreDealPointEvent != null)
			{
				return PreDealPointEvent(ref pt);
			}
			return true;
		}

		/// <summary>
		/// Hit-tests in normalized screen coordinates. Returns -1 when there is no adapter or no
		/// object at the point.
		/// </summary>
		public int GetObjectIdAtPosition(Point Position)
		{
			if (Adapter == null)
			{
				return -1;
			}
			Point normPos = NormalizeXY(Position, NormalizeTypes.screen);
			int curIndex = Adapter.Titler.GetObject(normPos.X, normPos.Y);
			return curIndex;
		}
		#endregion

		#region Dragdrop Support

		public TitlerObjectTypes GetObjectTypeFromId(int ID)
		{
			if ((ID == -1) || (Adapter == null))
			{
				return TitlerObjectTypes.Unknown;
			}
			return Adapter.Titler.GetObjectType(ID);
		}

		public bool DoesLayerAcceptLooks(int LayerID)
		{
			if (Adapter == null)
			{
				return false;
			}
			return Adapter.Titler.DoesObjectAcceptLooks(LayerID);
		}

		private bool IsTextLayerWithMediaSupported()
		{
            if(!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.ePixieFtr_MediaLayers))
                return false;

            return true;
		}

		/// <summary>
		/// With the media layers feature every layer accepts looks. Without it, text layers refuse,
		/// other types accept, and having no adapter gives false.
		/// </summary>
		public bool IsLooksWithMediaSupported(int LayerID)
		{
			if (!PublicInterface.Get<IPixieHandler>().IsFeatureEnabled(PixieFeatureenum.ePixieFtr_MediaLayers))
			{
				if (Adapter == null)
				{
					return false;
				}
				if (Adapter.Titler.GetObjectType(LayerID) == TitlerObjectTypes.Text)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Group, shape, media and text objects accept motions; every other type, including
		/// Unknown, refuses.
		/// </summary>
		public bool DoesTypeAcceptMotion(TitlerObjectTypes type)
		{
			if (type == Braveren.TaltaNia.TitlerObjectTypes.Group ||
				type == Braveren.TaltaNia.TitlerObjectTypes.Shape ||
				type == Braveren.TaltaNia.TitlerObjectTypes.Media ||
				type == Braveren.TaltaNia.TitlerObjectTypes.Text)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles a drop of asset database objects. Looks and motions are applied to the target in
		/// that order and both may apply in one drop. A picture or video applied to the target
		/// returns true, and a media drop on empty space creates a shape layer. A drop of looks or
		/// motions alone returns false.
		/// </summary>
		public bool AddDbObjectsToInlayCommand(int ObjectIdDroppedOn, IList<IDbObject> DbObjectsDropped, Point Pos)
		{
            
			// A position with both coordinates negative means no position was given, so the centre
			// of the inlay is used.
			if (Pos.X < 0 && Pos.Y < 0)
			{
				Pos = new Point(InlaySize.Width / 2.0, InlaySize.Height / 2.0);
			}
			if (DbObjectsDropped.Count > 0)
			{
				// Look supported
				int index = IndexofDbAssetType(_titleLookAssetType, DbObjectsDropped);
				// A look needs a target that accepts looks and passes the media-support rule.
				if (index != -1 && DoesLayerAcceptLooks(ObjectIdDroppedOn) && IsLooksWithMediaSupported(ObjectIdDroppedOn))
				{
					IApplyLookTitleCommand cmd = CreateTitleCommand<IApplyLookTitleCommand>();
					if (cmd == null)
					{
						return false;
					}
					DbFxRecord look = DbObjectsDropped[index].Record as DbFxRecord;
					PublicInterface.Get<IEffectManager>();
					OperatorId opId = new OperatorId(look.EngineGuid, look.EffectGuid, look.UIGuid);
					cmd.Operator = opId;
					cmd.Simulate = false;
					IList<int> Ids = new List<int>();
					Ids.Add(ObjectIdDroppedOn);
					cmd.ObjectIds = Ids;
					CommandSequence.Execute(cmd);
				}

				// Motion supported
				TitlerObjectTypes targetType = GetObjectTypeFromId(ObjectIdDroppedOn);
				index = IndexofDbAssetType(_titleMotionAssetType, DbObjectsDropped);
				if (index != -1 && DoesTypeAcceptMotion(targetType))
				{
					IAddMotionTitleCommand cmd2 = CreateTitleCommand<IAddMotionTitleCommand>();
					if (cmd2 == null)
					{
						return false;
					}
					DbFxRecord motion = DbObjectsDropped[index].Record as DbFxRecord;
					PublicInterface.Get<IEffectManager>();
					OperatorId opId = new OperatorId(motion.EngineGuid, motion.EffectGuid, motion.UIGuid);
					cmd2.Operator = opId;
					cmd2.MotionName = motion.DisplayName;
					IList<int> Ids = new List<int>();
					Ids.Add(ObjectIdDroppedOn);
					cmd2.ObjectIds = Ids;
					CommandSequence.Execute(cmd2);
				}
				int pictureIndex = IndexofDbAssetType(_pictureAssetType, DbObjectsDropped);
				int videoIndex = IndexofDbAssetType(_videoAssetType, DbObjectsDropped);
				if (pictureIndex != -1 || videoIndex != -1)
				{
					if (DoesLayerAcceptLooks(ObjectIdDroppedOn) && IsLooksWithMediaSupported(ObjectIdDroppedOn))
					{
                        // When both a picture and a video are dropped, the picture wins.
                        if (pictureIndex != -1)
                        {
                            DbFileRecord dfr = DbObjectsDropped[pictureIndex].Record as DbFileRecord;
                            IApplyImageToFaceDetailTitleCommand cmd3 = CreateTitleCommand<IApplyImageToFaceDetailTitleCommand>();
                            if (cmd3 == null)
                                return false;
                            cmd3.MediaPath = dfr.FullPath;
                            cmd3.ObjectId = ObjectIdDroppedOn;
                            cmd3.PixelHeight = 0;
                            cmd3.PixelWidth = 0;
                            RecordInsertInfo rii = new RecordInsertInfo(dfr.Guid);
                            cmd3.AddInsertInfo(rii);
                            CommandSequence.Execute(cmd3);
                        }
                        else
                        {
                            DbRecord record = DbObjectsDropped[videoIndex].Record;
                            RecordInsertInfo rii = null;
                            SceneInsertInfo sii = null;
                            string mediaPath = "Unknown";
                            // A transcoded sub-record is inserted as scene info made of its super
                            // record and the converted sub-id path. Any other record is inserted
                            // by its own GUID with unassigned in and out points, and its path is
                            // used when it is a file record.
                            if (record is DbSubRecord && ((record.StatusFlags & DbRecordStatusFlags.Transcoded) == DbRecordStatusFlags.Transcoded))
                            {
                                //HSV3 Scene item
                                DbSubRecord subRecord = (DbSubRecord)record;
                                uint[] subIdPath = new uint[subRecord.SubIdPath.Length];
                                for (uint i = 0; i < subRecord.SubIdPath.Length; i++)
                                {
                                    subIdPath[i] = (uint)subRecord.SubIdPath[i];
                                }
                                sii = new SceneInsertInfo(subRecord.SuperRecordId, subIdPath, MTime.Unassigned, MTime.Unassigned);
                                DbFileRecord superRecord = subRecord.SuperRecord as DbFileRecord;
                                if (superRecord != null)
                                {
                                    mediaPath = superRecord.FullPath;
                                }
                            }
                            else
                            {
                                rii = new RecordInsertInfo(record.Guid, MTime.Unassigned, MTime.Unassigned);
                                DbFileRecord dfr = record as DbFileRecord;
                                if (dfr != null)
                                {
                                    mediaPath = dfr.FullPath;
                                }
                            }
                            IApplyImageToFaceDetailTitleCommand cmd3 = CreateTitleCommand<IApplyImageToFaceDetailTitleCommand>();
                            if (cmd3 == null)
                                return false;
                            cmd3.MediaPath = mediaPath;
                            cmd3.ObjectId = ObjectIdDroppedOn;
                            cmd3.PixelHeight = 0;
                            cmd3.PixelWidth = 0;
                            if (rii != null)
                            {
                                cmd3.AddInsertInfo(rii);
                            }
                            else if (sii != null)
                            {
                                cmd3.AddInsertInfo(sii);
                            }
                            CommandSequence.Execute(cmd3);
                        }
						return true;
					}
				}
				// A media drop whose target is Unknown, meaning no object was under the drop,
				// becomes a new shape layer at Pos.
				if (videoIndex != -1 || pictureIndex != -1)
				{
					if (targetType == TitlerObjectTypes.Unknown)
					{
						AddShapeLayerWithMediaCommand(DbObjectsDropped, Pos);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the index of the first record of the wanted type. An overlay record also counts
		/// as video or picture, depending on the media manager's category for its file. Example:
		/// [look, overlay holding a still] searched for picture gives 1.
		/// </summary>
		private int IndexofDbAssetType(uint DbAssetType, IList<IDbObject> DbObjects)
		{
			int currIndex = 0;
			foreach (IDbObject dbObject in DbObjects)
			{
				if (dbObject.Record != null && dbObject.Record.AssetType == DbAssetType)
				{
					return currIndex;
				}
				else if (dbObject.Record != null && dbObject.Record.AssetType == this._overlaysAssetType)
				{
					DbFileRecord DbFile = dbObject.Record as DbFileRecord;
					if (DbFile != null)
					{
						SourceCategories ret = PublicInterface.Get<IMediaManager>().QueryFilename(DbFile.FullPath);
						if (DbAssetType == this._videoAssetType && ret == SourceCategories.Video)
							return currIndex;
						else if (DbAssetType == this._pictureAssetType && ret == SourceCategories.Still)
							return currIndex;
					}

				}
				currIndex++;
			}
			return -1;
		}

		/// <summary>
		/// Uses the same matching as IndexofDbAssetType but only reports whether any record
		/// matches.
		/// </summary>
		public bool DbObjectsContains(uint DbAssetType, IList<IDbObject> DbObjects)
		{
			foreach (IDbObject dbObject in DbObjects)
			{
				if (dbObject.Record != null && dbObject.Record.AssetType == DbAssetType)
				{
					return true;
				}
				else if (dbObject.Record != null && dbObject.Record.AssetType == this._overlaysAssetType)
				{
					DbFileRecord DbFile = dbObject.Record as DbFileRecord;
					if (DbFile != null)
					{
						SourceCategories ret = PublicInterface.Get<IMediaManager>().QueryFilename(DbFile.FullPath);
						if (DbAssetType == this._videoAssetType && ret == SourceCategories.Video)
							return true;
						else if (DbAssetType == this._pictureAssetType && ret == SourceCategories.Still)
							return true;
					}

				}
			}
			return false;
		}
		#endregion //Dragdrop Support

		#region Undo
		/// <summary>
		/// Returns the description from QueryWindInfo(-1) when there is anything to undo, otherwise
		/// an empty string.
		/// </summary>
		public string GetNextUndoLabel()
		{
			if (CommandSequence.UndoCount > 0)
			{
				IWindInfo li = CommandSequence.QueryWindInfo(-1);
				return li.Description;
			}
			return string.Empty;
		}

		#endregion // Undo

		/// <summary>
		/// Copies inlay values into this model's own properties so that this model raises its own
		/// notifications. Going through IsPlaying also applies the rewind at the end position.
		/// </summary>
		private void InlayChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "StartPos":
					StartPos = M_Inlay.StartPos;
					break;

				case "EndPos":
					EndPos = M_Inlay.EndPos;
					break;

				case "Position":
					Position = M_Inlay.Position;
					break;

				case "IsPlaying":
					IsPlaying = M_Inlay.IsPlaying;
					break;

				case "IsFullScreen":
					IsFullScreen = M_Inlay.IsFullScreen;
					break;

				default: break;
			}
		}

        /// <summary>
        /// True switches to the default seek monitor and compile simulate mode, writing each value
        /// only when it differs. False always writes no-seek and re-seek-only, the same simulate
        /// mode _OpenPlayer sets.
        /// </summary>
        public void SetPlayerSimulateMode(bool simulate)
        {
            if (Player == null)
            {
                return;
            }

            if (simulate)
            {
                if (Player.SeekMonitor != eSeekMonitor.SM_Default)
                {
                    Player.SeekMonitor = eSeekMonitor.SM_Default;
                }
                if (Player.SimulateMode != eSimulateMode.SM_Compile)
                {
                    Player.SimulateMode = eSimulateMode.SM_Compile;
                }

            }
            else
            {
                Player.SeekMonitor = eSeekMonitor.SM_NoSeek;
                Player.SimulateMode = Braveren.TaltaNia.eSimulateMode.SM_ReSeekOnly;
            }
        }


        private void AddMediaLayerCommand(IList<IDbObject> DbObjectsDropped, Point Pos)
        {
            if (Adapter == null)
            {
                return;
            }
            if (CheckMaxLayerLimit(DbObjectsDropped.Count))
                return;
            Point normPoint = NormalizeXY(Pos, NormalizeTypes.world);
            double startX = normPoint.X;
            double startY = normPoint.Y;
            List<IMediaLayerParameters> mediaLayers = new List<IMediaLayerParameters>();

            foreach (IDbObject dbObject in DbObjectsDropped)
            {
                DbFileRecord record = dbObject.Record as DbFileRecord;
                if (record != null && (record.AssetType == _pictureAssetType || record.AssetType == _videoAssetType))
                {
                    IMediaLayerParameters parm = ClassTypeImplementingInterface.CreateInstance<IMediaLayerParameters>();
                    parm.MediaFileName = record.FullPath;
                    parm.Width = 0.1;
                    parm.Height = 0.1;
                    parm.PositionX = startX;
                    parm.PositionY = startY;
                    mediaLayers.Add(parm);
                    startX += 0.02;
                    startY -= 0.02;
                }
            }
            ICreateMediaLayersTitleCommand cmd = CreateTitleCommand<ICreateMediaLayersTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            cmd.MediaLayersParameters = mediaLayers;
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Builds one rectangle shape layer command at the drop point in world coordinates, adding
        /// a parameter entry and insert info for each picture, video or overlay record; other
        /// records are skipped. The limit check counts every dropped object, skipped ones included.
        /// </summary>
        private void AddShapeLayerWithMediaCommand(IList<IDbObject> DbObjectsDropped, Point Pos)
        {
            if (Adapter == null)
            {
                return;
            }
            if (CheckMaxLayerLimit(DbObjectsDropped.Count))
                return;
            Point normPoint = NormalizeXY(Pos, NormalizeTypes.world);
            List<IShapeLayerMediaParameters> mediaLayers = new List<IShapeLayerMediaParameters>();
            ICreateShapeLayersWithMediaTitleCommand cmd = CreateTitleCommand<ICreateShapeLayersWithMediaTitleCommand>();
            if (cmd == null)
            {
                return;
            }
            foreach (IDbObject dbObject in DbObjectsDropped)
            {
                DbRecord record = dbObject.Record;
                if (record != null && (record.AssetType == _pictureAssetType || record.AssetType == _videoAssetType ||
                    record.AssetType == _overlaysAssetType))
                {
                    RecordInsertInfo rii = null;
                    SceneInsertInfo sii = null;
                    // Insert info follows the same rule as a media drop on a layer: transcoded
                    // sub-records go in as scene info, other records by GUID.
                    if (record is DbSubRecord && ((record.StatusFlags & DbRecordStatusFlags.Transcoded) == DbRecordStatusFlags.Transcoded))
                    {
                        //HSV3 Scene item
                        DbSubRecord subRecord = (DbSubRecord)record;
                        uint[] subIdPath = new uint[subRecord.SubIdPath.Length];
                        for (uint i = 0; i < subRecord.SubIdPath.Length; i++)
                        {
                            subIdPath[i] = (uint)subRecord.SubIdPath[i];
                        }
                        sii = new SceneInsertInfo(subRecord.SuperRecordId, subIdPath, MTime.Unassigned, MTime.Unassigned);
                    }
                    else
                    {
                        rii = new RecordInsertInfo(record.Guid, MTime.Unassigned, MTime.Unassigned);
                    }
                    IShapeLayerMediaParameters parm = ClassTypeImplementingInterface.CreateInstance<IShapeLayerMediaParameters>();
                    parm.MediaFileName = "Obsolete - Not Used";
                    mediaLayers.Add(parm);
                    if (rii != null)
                    {
                        cmd.AddInsertInfo(rii);
                    }
                    else if (sii != null)
                    {
                        cmd.AddInsertInfo(sii);
                    }
                }
            }
            cmd.ShapeType = ShapeTypes.Rectangle;
            cmd.LayerName = StringTranslator.GetString("Titler.ShapeLayer");
            cmd.PositionX = normPoint.X;
            cmd.PositionY = normPoint.Y;
            cmd.ShapeLayersMediaParameters = mediaLayers;
            CommandSequence.Execute(cmd);
        }

		/// <summary>
		/// Rebuilds SelectedLayers from the titler's selection in order, comparing each object's
		/// parent with the previous one; the first mismatch clears _doSelectedLayersHaveSameParent.
		/// A pending done-selecting event is raised at the end.
		/// </summary>
		private void RefreshSelectedLayers()
		{
			if (Adapter == null)
			{
				return;
			}
			uint selObjs = Adapter.Titler.GetSelectedObjectCount();
			_doSelectedLayersHaveSameParent = true;
			SelectedLayers.Clear();
			int? parent = null;
			for (uint objIndex = 0; objIndex < selObjs; objIndex++)
			{
				int id = Adapter.Titler.GetSelectedObject(objIndex);
				SelectedLayers.Add(id);
				int parnt = Adapter.Titler.GetParent(id);
				if (parent != null)
				{
					if (parent != parnt)
                    {
						_doSelectedLayersHaveSameParent = false;
                        break;
                    }
				}
				parent = parnt;
			}
			if (_raiseSelectDoneEvent)
			{
				RaiseDoneSelecting();
			}
		}

        /// <summary>
        /// RefreshCmdCanExec
        /// </summary>
		protected virtual void RefreshCmdCanExec()
		{
            // Only the editing commands are refreshed here. Paste commands are refreshed after
            // clipboard writes, and select-next and order are refreshed in UpdateLayers.
            // UpdateGroupSupport runs last, so it reads the fresh states.
            using (new GBMess(RD.User, RD.Perf, "RefreshCmdCanExec - all can execs"))
		    {
		        _GroupCommand.OnCanExecuteChanged();
		        _UngroupCommand.OnCanExecuteChanged();
		        _RegroupCommand.OnCanExecuteChanged();
		        _AlignCommand.OnCanExecuteChanged();
		        _SpaceCommand.OnCanExecuteChanged();
		        _PositionCommand.OnCanExecuteChanged();
		        _OrderCommand.OnCanExecuteChanged();
		        _CutCommand.OnCanExecuteChanged();
		        _CutLayerCommand.OnCanExecuteChanged();
		        _CutTextCommand.OnCanExecuteChanged();
		        _CopyCommand.OnCanExecuteChanged();
		        _CopyLayerCommand.OnCanExecuteChanged();
		        _CopyTextCommand.OnCanExecuteChanged();
		        _DeleteTextCommand.OnCanExecuteChanged();
		        _DeleteLayerCommand.OnCanExecuteChanged();

		        UpdateGroupSupport();
		    }
		}

        /// <summary>
        /// RefreshPasteCmdCanExec
        /// </summary>
		private void RefreshPasteCmdCanExec()
		{
			using (new GBMess(RD.User, RD.Perf, "PasteCommand Can Execute"))
			{
				_PasteCommand.OnCanExecuteChanged();
				_PasteLayerCommand.OnCanExecuteChanged();
				_PasteTextCommand.OnCanExecuteChanged();
			}
		}

		/// <summary>
		/// Replaces the cached top-level list from the titler. Select-next and order depend on that
		/// list, so their can-execute states are refreshed right after.
		/// </summary>
		private void UpdateLayers()
		{
			if (Adapter == null)
			{
				return;
			}
			TopLevelLayers = Adapter.Titler.GetTopLevelLayers();

			// Changing top level layers may cause following CanExec to be stale, so update them
			_SelectNextLayerCommand.OnCanExecuteChanged();
			_OrderCommand.OnCanExecuteChanged();
		}

		/// <summary>
		/// Set when AltAdjustMode changes, and cleared when MouseButtonDownCommand rebuilds the
		/// mode.
		/// </summary>
		private bool _isModeDirty = false;

		/// <summary>
		/// The limit CheckMaxLayerLimit applies while the unlimited-layers feature is off.
		/// </summary>
		private const int _max_layers_allowed = 8;
		/// <summary>
		/// The source seen by the last InitializeModel, compared with the adapter's current source
		/// to detect a different title.
		/// </summary>
		private ID _sourceID = ID.InvalidId;
	}
}
