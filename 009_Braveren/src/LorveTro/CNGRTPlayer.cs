/*
 * Drives a native real-time playback chain through handle objects for the viewer, the output and
 * the state and peak commands, on top of the CPlayer base. The setters for output settings, volume
 * and mute keep the value locally and pass it to the native side. Volume and mute are passed on
 * only while a state poll reports Playing or Shuttle. On a playee change, one queued JobPlayer is
 * dequeued and filled under the object lock, then executed outside it. Without a queued job, the
 * decision falls to refreshRecompileOrUpdate. OpenRTInterface pairs BeginOpenRTInterface with
 * EndOpenRTInterface, which blocks on a PlayerAsyncResult of the kind that JobRTConnect completes
 * in FinishAsyncPattern.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;




using Braveren.TaltaNia;
using CompositeCProxy;

#pragma warning disable 0067

namespace LorveTro
{
    partial class CNGRTPlayer : CPlayer
    {
        private float _volume;
        private bool _isMute;
        private bool _isTitlePlayer;

        private object _viewerLock = new object();

        private readonly ViewerHandle _iNGViewer;

        private Braveren.TaltaNia.ID _lastSeekID;
        private readonly OutputHandle _NGRTOutput;
        private readonly StateHandle _cmdGetState;
        private readonly PeakHandle _cmdGetPeak;
        private readonly PeakHandle _cmdGetPeakFA;

        unsafe private void *_hGetCmdEvent;
        unsafe private void *_hSetCmdEvent;
        /// <summary>
        /// Reset to false under the object lock each time a new playee arrives.
        /// </summary>
        private bool _bViewerOpen;

        private PlayerAsyncResult _currentRTInterfaceAsyncResult;
        /// <summary>
        /// Cached by EndOpenRTInterface whenever the completed result implements ITitler; a later
        /// result of another type leaves the previous titler in place.
        /// </summary>
        private Braveren.TaltaNia.ITitler _iTitler;

        /// <summary>
        /// Last value accepted by the OutputSettings setter; the getter returns this cached copy
        /// and does not query the native output.
        /// </summary>
        private Braveren.TaltaNia.OutputSettings _set_outputSettings;

        private uint _ret_dwAudioDrvPUIDCRC;


        /// <summary>
        /// refreshOnPlayeeChanged takes at most one job from this queue per call, and only while
        /// holding lock(this).
        /// </summary>
        private readonly Queue<JobPlayer> _jobQueue; //will be used in refreshOnPlayeeChanged to look for JobPlayer

        /// <summary>
        /// Delegates to the dispatcher constructor, then records the title-player flag. If anything
        /// between the try and the flag assignment throws, DidEnter stays false and the finally
        /// disposes the partly built object instead of leaking its handles.
        /// </summary>
        public CNGRTPlayer(IntPtr hWindow, Braveren.TaltaNia.IPlayerNotificationDispatcher dispatcher, [MarshalAs(UnmanagedType.U1)] bool isTitlePlayer)
            : this(hWindow, dispatcher)
        {
            bool DidEnter = false;
            try
            {
                _isTitlePlayer = isTitlePlayer;
                DidEnter = true;
            }
            finally
            {
                if (DidEnter == false)
                    this.Dispose();
            }
        }

        /// <summary>
        /// Same guarded pattern as the dispatcher overload, chained to the window-only constructor.
        /// </summary>
        public CNGRTPlayer(IntPtr hWindow, [MarshalAs(UnmanagedType.U1)] bool isTitlePlayer)
            : this(hWindow)
        {
            bool DidEnter = false;
            try
            {
                _isTitlePlayer = isTitlePlayer;
                DidEnter = true;
            }
            finally
            {
                if (DidEnter == false)
                    this.Dispose();
            }
        }

        /// <summary>
        /// Managed cleanup for Dispose(true): traces, closes the viewer, then runs ReleaseUnmanaged
        /// so the unmanaged step also happens on the disposing path.
        /// </summary>
        private unsafe void ReleaseManaged()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                DebugLog.Traceln(346u, 3u, "CNGRTPlayer::~CNGRTPlayer" + " " + "PID:{0}", new object[] {
                     this.playerid
                  });


            refreshCloseViewer();

            ReleaseUnmanaged();

        }

        /// <summary>
        /// Unmanaged cleanup step; here it only traces. It is reached both from ReleaseManaged and
        /// from Dispose(false).
        /// </summary>
        private unsafe void ReleaseUnmanaged()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                DebugLog.Traceln(346u, 3u, "CNGRTPlayer::!CNGRTPlayer" + " " + "PID:{0}", new object[] {
                     this.playerid
                  });
        }

        public override unsafe OutputSettings OutputSettings
        {
            get
            {
                return _set_outputSettings;
            }
            set
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                    DebugLog.Traceln(346u, 3u, "CNGRTPlayer::OutputSettings::set" + " " + "PID:{0} Output: {1}", new object  [] {
                             playerid
                            ,value
                          });

                // The two native parameter calls, the cached copy and the change notification
                // happen under one lock, so readers that also lock this never see them half
                // applied.
                lock (this)
                {
                    // The stereoscopic mode is always forced to none, whatever the incoming
                    // settings hold.
                    output_methods.set_video_parameters(_NGRTOutput, value.ResolutionX, value.ResolutionY, value.AspectRatio, value.eInterlace, eStereoscopicType.eSTEREO_NONE);
                    output_methods.set_framerate_param(_NGRTOutput, value.OutputFrequency);

                    // Cached only after both native calls return, so if either throws, the getter
                    // keeps reporting the previous settings and no change event is raised.
                    _set_outputSettings = value;

                    RaisePropertyChangedEvent("OutputSettings");
                }

                // Keeps the player reachable until the setter ends, so finalization cannot run
                // Dispose(false) while the native handles are still in use.
                GC.KeepAlive(this);
            }
        }
        public override unsafe Single Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                    DebugLog.Traceln(346u, 3u, "CNGRTPlayer::Volume::set" + " " + "PID:{0} Volume: {1}", new object [] {
                             playerid
                            ,value
                          });

                // Always cached, but it reaches the native player only when playback is active.
                _volume = value;



                // IsPlaying polls the native state; Stopped, Paused or a failed poll leave the
                // native volume untouched. The target is the chain's player returned by
                // chain_get_player.
                if (IsPlaying())
                    player_methods.set_volume_param(player_methods.chain_get_player(), _volume);

                GC.KeepAlive(this);
            }
        }
        public override unsafe bool Mute
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _isMute;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                    DebugLog.Traceln(346u, 3u, "CNGRTPlayer::Mute::set" + " " + "PID:{0} Mute: {1}", new object [] {
                             playerid
                            ,value
                          });

                // Cached unconditionally, then applied to the chain's player under the same
                // Playing/Shuttle condition as Volume.
                _isMute = value;



                if (IsPlaying())
                    player_methods.set_mute_param(player_methods.chain_get_player(), value);

                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Closing the player closes the viewer through the same routine that ReleaseManaged uses.
        /// </summary>
        protected override void refreshOnClose()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 10u))
                DebugLog.Traceln(346u, 10u, "CNGRTPlayer::refreshOnClose" + " " + "PID:{0}", new object [] {
                         playerid
                      });

            refreshCloseViewer();
        }
        /// <summary>
        /// This hook and the OnStateChanged, OnPaint, OnStartChanged and OnEndChanged hooks below
        /// only trace; derived players such as the source player add behaviour before calling them.
        /// </summary>
        protected override void OnPositionChanged()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::OnPositionChanged" + " " + "PID:{0}", new object [] {
                         playerid
                      });
        }
        protected override void OnStateChanged()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::OnStateChanged" + " " + "PID:{0}", new object [] {
                         playerid
                      });
        }
        protected override void OnPaint()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                DebugLog.Traceln(346u, 3u, "CNGRTPlayer::OnPaint" + " " + "PID:{0}", new object [] {
                         playerid
                      });
        }
        protected override void OnStartChanged()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::OnStartChanged" + " " + "PID:{0}", new object [] {
                         playerid
                      });
        }
        protected override void OnEndChanged()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::OnEndChanged" + " " + "PID:{0}", new object [] {
                         playerid
                      });
        }
        protected override void OnNewPlayee()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::OnNewPlayee" + " " + "PID:{0}", new object [] {
                         playerid
                      });



            // The flag is cleared under the lock before the base class handles the new playee, so
            // code that checks it under the same lock sees the viewer as closed for the new
            // content.
            lock (this)
            {
                _bViewerOpen = false;
            }

            base.OnNewPlayee();
        }

        /// <summary>
        /// Always reports success without doing any work.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ResumeRT()
        {
            return true;
        }

        /// <summary>
        /// Seeks again to the position the player currently reports, with no flags; bAudio chooses
        /// whether the seek is treated as an audio seek.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool ReSeek([MarshalAs(UnmanagedType.U1)] bool bAudio)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::ReSeek" + " " + "PID:{0} Audio: {1}", new object [] {
                         playerid, bAudio
                      });



            MTime position = GetPosition();

            return DoSeek(position, bAudio, 0/*flags*/, false);
        }

        /// <summary>
        /// The job path always returns Recompile, whatever ExecuteJobPlayer did. Without a queued
        /// job, the result comes from refreshRecompileOrUpdate(force) unchanged.
        /// </summary>
        protected override unsafe CPlayer.RefreshResult refreshOnPlayeeChanged([MarshalAs(UnmanagedType.U1)] bool force)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                DebugLog.Traceln(346u, 3u, "CNGRTPlayer::refreshOnPlayeeChanged" + " " + "PID:{0}", new object [] {
                         playerid
                      });

            JobPlayer jobToProcess = null;
            // The lock covers only dequeueing and filling. The job runs after the lock is
            // released, so the player is not blocked during ExecuteJobPlayer.
            lock (this) //check if we have something to process from our queue
            {
                if (0 < _jobQueue.Count)
                {

                    jobToProcess = _jobQueue.Dequeue();
                    if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                        DebugLog.Traceln(346u, 11u, "CNGRTPlayer::refreshOnPlayeeChanged" + " " + "PID:{0} - Process RTConnect Job: {1}", new object[] {
                         playerid, jobToProcess._playerJobId
                      });

                    FillJobPlayer(jobToProcess); //fill our player with all the info found in the job
                }
            }

            if (jobToProcess != null)
            {
                ExecuteJobPlayer(jobToProcess, true); //execute the real work

                lock (this)
                {
                    // When the job asks for it, the accumulated peaks are discarded and the peak
                    // command is sent again, so fresh peak data follows the new playee.
                    if (jobToProcess.GetMustClearPeaks())
                    {
                        _AllPeaks.Clear();
                        player_methods.send_command(_cmdGetPeak.Obj());
                    }


                    // Listeners are told the job ID changed after the job has run, and the job's
                    // computed position is then copied into CalcPos.
                    RaisePropertyChangedEvent("JobID");

                    MTime calcPos = jobToProcess.GetCalcPosition();
                    CalcPos = calcPos;

                    GC.KeepAlive(this);
                }
                return CPlayer.RefreshResult.Recompile;
            }

            CPlayer.RefreshResult result = refreshRecompileOrUpdate(force);
            
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Every remote-control command is traced and refused with false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool RemoteControl(eRCCmd RCCmd)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 3u))
                DebugLog.Traceln(346u, 3u, "CNGRTPlayer::RemoteControl" + " " + "PID:{0} Cmd: {1}", new object [] {
                         playerid
                        ,(Int32)RCCmd
                      });

            return false;
        }

        /// <summary>
        /// Returns default(T) when the argument is not a PlayerAsyncResult. Otherwise it blocks
        /// until the result is completed, caches an ITitler result, and casts the result to T. A
        /// result of the wrong type throws InvalidCastException; a null result gives null for a
        /// reference-type T.
        /// </summary>
        public override T EndOpenRTInterface<T>(IAsyncResult asyncResult)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                DebugLog.Traceln(346u, 11u, "CNGRTPlayer::EndOpenRTInterface" + " " + "PID:{0} - Begin",new object [] {
                     playerid
                  });

            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
                DebugLog.LogFunc(341u, 4u, "CNGRTPlayer::EndOpenRTInterface", new object[] { asyncResult });
            else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
                DebugLog.LogFunc(341u, 3u, "CNGRTPlayer::EndOpenRTInterface", new object[] { });

            PlayerAsyncResult concreteAsyncResult;
            lock (this) {
                
                concreteAsyncResult = asyncResult as PlayerAsyncResult;
                if (concreteAsyncResult == null)
                    return default(T);
            }

            // This isn't the recommended model for waiting. The recommended model is to
            // have a callback registered and then use a lock to protect the Response.
            // However, it would be much more complex to implement that model, because
            // we would have to keep track of Player responses outstanding, and we could
            // require a callback for each request.
            concreteAsyncResult.AsyncWaitHandle.WaitOne();
            

            // Only a non-null result can be inspected for its runtime type.
            if (concreteAsyncResult.Result != null)
            {
                Type type = concreteAsyncResult.Result.GetType();
                if (typeof(Braveren.TaltaNia.ITitler).IsAssignableFrom(type))
                {
                    _iTitler = (Braveren.TaltaNia.ITitler)concreteAsyncResult.Result;
                }
            }

            return (T)concreteAsyncResult.Result;
        }

        /// <summary>
        /// Cancellation is not supported: the call traces and returns false, so the pending open
        /// still runs to completion.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CancelOpenRTInterface(IAsyncResult asyncResult)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                DebugLog.Traceln(346u, 11u, "CNGRTPlayer::CancelOpenRTInterface" + " " + "PID:{0} - Begin",new object [] {
                     playerid
                  });

            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
                DebugLog.LogFunc(341u, 4u, "CNGRTPlayer::CancelOpenRTInterface", new object[] { asyncResult });
            else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
                DebugLog.LogFunc(341u, 3u, "CNGRTPlayer::CancelOpenRTInterface", new object[] { });

            return false;
        }

        /// <summary>
        /// Synchronous wrapper: even when bOpenAsynchronously is true, EndOpenRTInterface waits for
        /// completion, so this call returns only after the interface has been opened or the attempt
        /// has failed.
        /// </summary>
        public override T OpenRTInterface<T>(ID id, [MarshalAs(UnmanagedType.U1)] bool bOpenAsynchronously)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                DebugLog.Traceln(346u, 11u, "CNGRTPlayer::OpenRTInterface" + " " + "PID:{0}",new object [] {
                     playerid
                  });

            IAsyncResult asyncResult = this.BeginOpenRTInterface<T>(
                id
                , null/*callback*/
                , null/*state*/
                , bOpenAsynchronously);

            // A null async result from BeginOpenRTInterface means nothing was started, so there is
            // nothing to wait for.
            if (asyncResult == null)
                return default(T);

            return EndOpenRTInterface<T>(asyncResult);
        }

        /// <summary>
        /// Always reports a working connection.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool TestConn()
        {
            return true;
        }

        /// <summary>
        /// Relays a job's property change as this player's own PropertyChanged event, under the
        /// same property name.
        /// </summary>
        private void OnJobPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChangedEvent(e.PropertyName);
        }

        /// <summary>
        /// True only for Playing or Shuttle; a failed state/position poll counts as not playing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsPlaying()
        {
            MTime position = default(MTime);
            PlayerStates state = default(PlayerStates);
            if (!pollFinishQueryStateAndPosition(ref position, ref state))
                return false;

            return state == PlayerStates.Playing || state == PlayerStates.Shuttle;
        }

        private void OnRTInterfaceBase_SeekRequested(object sender, SeekRequestedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(346u, 5u))
                DebugLog.Traceln(346u, 5u, "CNGRTPlayer::OnRTInterfaceBase_SeekRequested" + " " + "PID:{0} Category: {1}", new object [] {
                         playerid, (Int32)e.Category
                      });

            // Bit 1 of the category chooses audio. Category 2 gives (2>>1)&1 = 1, so audio;
            // category 1 gives 0, not audio; category 3 gives 1, audio.
            bool bAudio = ((((Int32)e.Category) >> 1) & 1) != 0;
            ReSeek(bAudio);
        }

        /// <summary>
        /// On the disposing path the order is: ReleaseManaged, base, peak-FA command, peak command,
        /// state command, output, viewer. Each later step sits in a finally, so an exception in one
        /// step still lets every later handle be disposed. The finalizer path touches only
        /// ReleaseUnmanaged and the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseManaged();
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)_cmdGetPeakFA).Dispose();
                        }
                        finally
                        {
                            try
                            {
                                ((IDisposable)_cmdGetPeak).Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    ((IDisposable)_cmdGetState).Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        ((IDisposable)_NGRTOutput).Dispose();
                                    }
                                    finally
                                    {
                                        ((IDisposable)_iNGViewer).Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                try
                {
                    ReleaseUnmanaged();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        /// <summary>
        /// Unit of queued work that carries everything needed to reconfigure the player for a
        /// playee. Subclasses implement Execute, and the player reads back the _ret_ fields through
        /// GetMustClearPeaks and GetCalcPosition after running it.
        /// </summary>
        abstract private class JobPlayer : IDisposable
        {
            /// <summary>
            /// When true after execution, refreshOnPlayeeChanged clears the player's peaks and
            /// requests new ones.
            /// </summary>
            public bool _ret_mustClearPeaks;
            
            /// <summary>
            /// Copied into the player's CalcPos after the job has run.
            /// </summary>
            public MTime _ret_CalcPosition;
            
            public CPlayee _playee;

            public readonly ViewerHandle _iNGViewer;

            public readonly CoreHandle _cpPlayee;
            public OpenHandle _cmdOpen;

            public MTime _playerStart;
            public MTime _playerEnd;
            
            public MTime _playeeStart;
            public MTime _playeeEnd;

            public MTime _currentPosition;

            public Nullable<Braveren.TaltaNia.RTDisplayQuality> _forceDisplayQuality;
            
            public bool _forceCPUDisplay;
            
            public Braveren.TaltaNia.PlaybackQuality _playbackQuality;
            public Braveren.TaltaNia.PlaybackDisplayMode _playbackDisplayMode;

            unsafe public HWND__* _hwndInlayHandle;
            public Int32 _iJobID;

            public Braveren.TaltaNia.ID _soloAudioNode;
            public Braveren.TaltaNia.ID _soloVideoNode;
            public eSoloMode _soloContextMode;

            public Braveren.TaltaNia.ID _editVideoNode;

            public Braveren.TaltaNia.OutputSettings _OutputSettings;

            //Connnection job info
            public int _connectionId;
            public NGID _connectionPath;

            public long _playerJobId;
            /// <summary>
            /// Static, so one value is shared by every job of every player.
            /// </summary>
            public static long _sPlayerJobId = 0; //global in static context

            public virtual event PropertyChangedEventHandler PropertyChanged;

            [return: MarshalAs(UnmanagedType.U1)]
            abstract public bool Execute();

            /// <summary>
            /// The handler is copied to a local first, so a listener unsubscribing between the null
            /// check and the call cannot cause a null invocation.
            /// </summary>
            public void RaisePropertyChangedEvent(string propertyName)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, e);
            }

            [return: MarshalAs(UnmanagedType.U1)]
            public bool GetMustClearPeaks()
            {
                return _ret_mustClearPeaks;
            }
            public MTime GetCalcPosition()
            {
                return _ret_CalcPosition;
            }
            public void DoNothing()
            {
            }

            /// <summary>
            /// Disposes the playee handle and then the viewer handle; the finally makes sure the
            /// viewer is released even if the first Dispose throws.
            /// </summary>
            [HandleProcessCorruptedStateExceptions]
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
            {
                if (disposing)
                {
                    try
                    {
                        ((IDisposable)_cpPlayee).Dispose();
                    }
                    finally
                    {
                        ((IDisposable)_iNGViewer).Dispose();
                    }
                }
            }

            /// <summary>
            /// Disposes the handles and suppresses finalization, since the Dispose(false) path has
            /// nothing to release.
            /// </summary>
            public void Dispose()  // IDispatchable 
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
        };

        private partial class JobRTConnect : JobPlayer
        {
            /// <summary>
            /// The result that FinishAsyncPattern fills and completes, which releases any thread
            /// blocked in EndOpenRTInterface.
            /// </summary>
            public PlayerAsyncResult _asyncResult;
            public ID _id;
            public System.AsyncCallback _callback;

            public IRTInterface _ret_IRTInterface;
            [return: MarshalAs(UnmanagedType.U1)]
            override public bool Execute()
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                    DebugLog.Traceln(346u, 11u, "CNGRTPlayer::JobRTConnect::Execute" + " " + "JobId:{0} - Start",new object [] {
                     _playerJobId
                  });

                bool result = false;
                
                if (Prepare() && Recompile())
                    result = Connect();
                
                FinishAsyncPattern();

                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                    DebugLog.Traceln(346u, 11u, "CNGRTPlayer::JobRTConnect::Execute" + " " + "JobId:{0} - End: {1}",new object [] {
                     _playerJobId, result
                  });

                return result;

            }

            public IRTInterface GetIRTInterface()
            {
                return _ret_IRTInterface;
            }

            /// <summary>
            /// Publishes the interface, schedules the user callback and signals completion; it
            /// always returns true.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            protected bool FinishAsyncPattern()
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                    DebugLog.Traceln(346u, 11u, "CNGRTPlayer::JobRTConnect::FinishAsyncPattern" + " " + "JobId:{0}",new object [] {
                     _playerJobId
                  });

                // The result is set before the callback is scheduled and completion is signalled,
                // so both the callback and the waiter read the final value.
                _asyncResult.Result = _ret_IRTInterface;

                //Invoke the pattern-call back of the EndOpenRTInterface
                  if (_callback != null){

                    if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                        DebugLog.Traceln(346u, 11u, "CNGRTPlayer::JobRTConnect::FinishAsyncPattern" + " " + "JobId:{0} - Callback",new object [] {
                     _playerJobId
                  });

                    // BeginInvoke runs the callback asynchronously on a thread-pool thread, so the
                    // job does not wait for user code.
                    _callback.BeginInvoke(_asyncResult, null/*callbackB*/, null/*stateB*/);
                }

                if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                    DebugLog.Traceln(346u, 11u, "CNGRTPlayer::JobRTConnect::FinishAsyncPattern" + " " + "JobId:{0} - Set Completed",new object [] {
                     _playerJobId
                  });

                // From here on, EndOpenRTInterface's wait returns.
                _asyncResult.SetCompleted();

                  if (ResDebug.Is_wPrintf_User_Level_Active(346u, 11u))
                      DebugLog.Traceln(346u, 11u, "CNGRTPlayer::JobRTConnect::FinishAsyncPattern" + " " + "JobId:{0} - Completed",new object [] {
                     _playerJobId
                  });

                return true;
            }
        };
    }
}
