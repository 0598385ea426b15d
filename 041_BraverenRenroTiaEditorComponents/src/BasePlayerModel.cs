namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Braveren.TaltaNia;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using ICommand = System.Windows.Input.ICommand;

    /// <summary>
    /// Holds the player, the playee and every option passed to them, and exposes the results
    /// (position, range, aspect, video/audio flags) as properties that raise change notifications
    /// for binding.
    /// </summary>
    public class BasePlayerModel : Model, IBasePlayerModel
    {
        #region HWNDProvider
        /// <summary>
        /// Managed copy of the native window-class record; LayoutKind.Sequential maps the fields
        /// one-to-one onto the native struct, so their order and types must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct WNDCLASSEX
        {
            [MarshalAs(UnmanagedType.U4)]
            public int cbSize;
            public int style;
            public WndProc lpfnWndProc;
            public int cbClsextra;
            public int cbWndExtra2;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
            public IntPtr hIconSm;
        }

        /// <summary>
        /// Signature of a native window procedure, matching the lpfnWndProc field above.
        /// </summary>
        public delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "RegisterClassEx")]
        [return: MarshalAs(UnmanagedType.U2)]
        private static extern ushort RegisterClassEx([In] ref WNDCLASSEX lpwcx);

        /// <summary>
        /// In a 32-bit process user32 exports only SetWindowLong, while a 64-bit process has
        /// SetWindowLongPtr, so both entry points are declared and the wrapper below picks one at
        /// run time.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Imported so the wrapper can clear the thread's last error before the call; otherwise a
        /// stale code from an earlier call could be read back.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        private static extern void SetLastError(uint dwErrCode);

        [DllImport("user32.dll", EntryPoint = "CreateWindowEx", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr CreateWindowEx2(
            int dwExStyle, string lpszClassName, string lpszWindowName,
            int style, int x, int y, int width, int height, IntPtr hwndParent,
            IntPtr hMenu, IntPtr hInst, [MarshalAs(UnmanagedType.AsAny)] object pvParam);

        [DllImport("user32.dll", EntryPoint = "DestroyWindow", CharSet = CharSet.Auto)]
        public static extern bool DestroyWindow(IntPtr hWnd);

        /// <summary>
        /// Returns 0 when the native call returned a non-zero previous value; otherwise it returns
        /// the thread's last Win32 error. That error is 0 when the call succeeded and the previous
        /// value was simply zero, which is why it is cleared first.
        /// </summary>
        public static int SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            SetLastError(0);
            IntPtr windowResult;

            // An 8-byte IntPtr means a 64-bit process, where the pointer-sized export is used.
            if (IntPtr.Size == 8)
            {
                windowResult = SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }
            else
            {
                // On the 32-bit path a pointer fits in an int, so ToInt32 loses nothing and the
                // int result is widened back into an IntPtr for the shared check below.
                windowResult = new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
            }

            if (windowResult != IntPtr.Zero)
                return 0;

            // Read straight after the native call so that no other P/Invoke can overwrite the
            // error code in between.
            int error = Marshal.GetLastWin32Error();
            return error;
        }

        /// <summary>
        /// Creates the window only once, guarded by hWnd, and then writes a fixed value into one of
        /// its data slots, as the existing hack comment describes. The window has no parent and
        /// zero size; the player created later by CheckCreateNewPlayerImpl is given this handle.
        /// </summary>
        private void CreateWin32Window()
        {
            if (hWnd == IntPtr.Zero)
            {
                // "static" is a window class the system predefines, so nothing has to be
                // registered before this call.
                hWnd = CreateWindowEx2(
                    0,          //extended styles 
                    "static",     //name of the window class to register 
                    "",             //title for this window 
                    unchecked((int)0x86000000),
                    0,    //x pos 
                    0,   //y pos 
                    0,               //width (ignore, we'll set it later) 
                    0,              //height (ignore, we'll set it later) 
                    IntPtr.Zero,    //Parent HWND 
                    IntPtr.Zero,    //Handle to Menu 
                    IntPtr.Zero,    //App instance 
                    0     // create param
                    );

                try
                {
                    // A zero handle only raises an exception when a last-error code was actually
                    // set. The catch below absorbs it, so a failed creation leaves hWnd at zero
                    // and the constructor still finishes.
                    if (hWnd == IntPtr.Zero)
                    {
                        int err = Marshal.GetLastWin32Error();
                        if (err != 0)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                    //Failed to create global window
                }

                // A non-zero result is the Win32 error code returned by the wrapper above, which
                // is logged rather than thrown.
                long MagicError = SetWindowLongPtr(hWnd, -21, new IntPtr(123));
                if (MagicError != 0)//hack to enable TipService to work with windows Hwnds, we use an unused bit field for this
                {
                    DebugLog.Traceln(2u, 3u, "### FAILED TO SET MAGIC NUMBER TO INLAY WINDOW!!! Error {0} ###", MagicError);
                }
            }
        }
        #endregion HWNDProvider

        public string Description
        {
            get
            {
                return "Clip Editor Model";
            }
        }

        /// <summary>
        /// Order matters here. Leaving full screen first releases the static IsFullScreenOpened
        /// flag so other instances can enter full screen. Unload, when an asset is loaded, closes
        /// the player and immediately creates a new one, so the player is detached only after
        /// Unload to make sure that new instance is also closed.
        /// </summary>
        public override bool Shutdown()
        {
            if (IsFullScreen)
            {
                IsFullScreen = false;
            }

            base.Shutdown();
            Unload();

            Playee = null;

            // Setting Player to null unhooks PlayerChanged and closes the old instance inside the
            // setter; the saved reference p is then closed here as well.
            IPlayer p = Player;
            Player = null;

            if (p != null)
            {
                p.Close();
            }

            // The window is destroyed last, after the player that was created against it has been
            // closed, and the handle is zeroed so CreateWin32Window's guard would create a new
            // one.
            if (hWnd != IntPtr.Zero)
            {
                DestroyWindow(hWnd);
                hWnd = IntPtr.Zero;
            }

            return true;
        }

        /// <summary>
        /// Reads the format at position zero. With no player or playee this is the format of a
        /// default-constructed VideoSourceInfo.
        /// </summary>
        public MTime FrameLength
        {
            get
            {
                VideoSourceInfo videoSourceInfo = GetVideoSourceInfo(new MTime(0.0));
                return videoSourceInfo.VideoFormat.FrameLength;
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance; it limits full screen to one model at a time
        /// (see IsFullScreen).
        /// </summary>
        private static bool IsFullScreenOpened;

        /// <summary>
        /// Only stored and notified; nothing in this class writes it.
        /// </summary>
        private double _FPS;
        public double FPS
        {
            get
            {
                return _FPS;
            }
            set
            {
                _FPS = value;
                OnPropertyChanged("FPS");
            }
        }

        public bool Mute
        {
            get
            {
                // Reports false rather than throwing when no player exists yet.
                return Player != null && Player.Mute;
            }
            set
            {
                Player.Mute = value;
            }
        }

        /// <summary>
        /// Returns 0 when no player exists. The setter writes straight through to the player.
        /// </summary>
        public float Volume
        {
            get
            {
                if (Player != null)
                {
                    return Player.Volume;
                }
                else
                {
                    return 0f;
                }
            }
            set
            {
                Player.Volume = value;
            }
        }

        /// <summary>
        /// Both player and playee must exist; otherwise the caller gets a default-constructed
        /// VideoSourceInfo with nothing filled in by the playee.
        /// </summary>
        public VideoSourceInfo GetVideoSourceInfo(MTime position)
        {
            VideoSourceInfo vsInfo = new VideoSourceInfo();

            if (Player != null && Playee != null)
            {
                Playee.GetVideoSourceInfo(position, out vsInfo);
            }
            return vsInfo;
        }

        /// <summary>
        /// Derives the display aspect from the source's format at position zero. For example,
        /// 720x576 with pixel aspect 1.4222 gives 1.4222*720/576 ≈ 1.778, and OriginalSize becomes
        /// about 1024x576: the width is scaled by the pixel aspect and the height is kept.
        /// </summary>
        public void UpdateAspectRatio()
        {
            VideoSourceInfo vsInfo = GetVideoSourceInfo(new MTime(0.0));

            if (vsInfo.VideoFormat.PixelAspect.HasValue)
            {
                PixelAspect = vsInfo.VideoFormat.PixelAspect.Value;
                // A height of zero would make the division infinite or NaN, so the ratio is forced
                // to 0 instead.
                if (vsInfo.VideoFormat.PixelY.Value > 0)
                {
                    AspectRatio = vsInfo.VideoFormat.PixelAspect.Value * vsInfo.VideoFormat.PixelX.Value / Convert.ToDouble(vsInfo.VideoFormat.PixelY.Value);
                }
                else
                {
                    AspectRatio = 0;
                }
                OriginalSize = new Size(vsInfo.VideoFormat.PixelAspect.Value * vsInfo.VideoFormat.PixelX.Value,
                                        vsInfo.VideoFormat.PixelY.Value);
            }
            else
            {
                // Without a pixel aspect, the ratio and size are zeroed, but PixelAspect keeps
                // whatever value the previous source set.
                AspectRatio = 0;
                OriginalSize = new Size(0, 0);
            }
        }

        /// <summary>
        /// This and the option properties below raise no notifications and do not act on their own;
        /// LoadMediaInPlayerImpl copies them to the player and playee, so a change takes effect
        /// only at the next load.
        /// </summary>
        private PlaybackQuality _PlaybackQualityMode = PlaybackQuality.GeneratedRender;
        public PlaybackQuality PlaybackQualityMode
        {
            get
            {
                return _PlaybackQualityMode;
            }
            set
            {
                _PlaybackQualityMode = value;
            }
        }

        /// <summary>
        /// When true, the next load puts the playee in MoreFrames boundary mode; when false, no
        /// boundary mode is set at all.
        /// </summary>
        private bool _IgnoreClipInOut;
        public bool IgnoreClipInOut
        {
            get
            {
                return _IgnoreClipInOut;
            }
            set
            {
                _IgnoreClipInOut = value;
            }
        }

        private bool _ForceCPUDisplay;
        public bool ForceCPUDisplay
        {
            get
            {
                return _ForceCPUDisplay;
            }
            set
            {
                _ForceCPUDisplay = value;
            }
        }

        private bool _ForceRescaleForPreview;
        public bool ForceRescaleForPreview
        {
            get
            {
                return _ForceRescaleForPreview;
            }
            set
            {
                _ForceRescaleForPreview = value;
            }
        }

        /// <summary>
        /// Only matters when the playee is an IDVDPlayee; it then passes -1 to SetSelectedMenu
        /// during load.
        /// </summary>
        private bool _IgnoreFirstMenu;
        public bool IgnoreFirstMenu
        {
            get
            {
                return _IgnoreFirstMenu;
            }
            set
            {
                _IgnoreFirstMenu = value;
            }
        }

        /// <summary>
        /// Null is passed through to the player unchanged.
        /// </summary>
        private RTDisplayQuality? _ForceDisplayQuality;
        public RTDisplayQuality? ForceDisplayQuality
        {
            get
            {
                return _ForceDisplayQuality;
            }
            set
            {
                _ForceDisplayQuality = value;
            }
        }

        private PlaybackDisplayMode _PlaybackDisplayMode;
        public PlaybackDisplayMode PlaybackDisplayMode
        {
            get
            {
                return _PlaybackDisplayMode;
            }
            set
            {
                _PlaybackDisplayMode = value;
            }
        }

        /// <summary>
        /// Starts true and is set back to true by every successful load; only SetFile can set it
        /// false, for a video reporting infinite duration.
        /// </summary>
        private bool _IsPlayable = true;
        public bool IsPlayable
        {
            get
            {
                return _IsPlayable;
            }
            set
            {
                _IsPlayable = value;
                OnPropertyChanged("IsPlayable");
            }
        }

        /// <summary>
        /// Overloads that default to an unassigned first seek position and to the normal
        /// (compiling) SetPlayee path.
        /// </summary>
        private void LoadMediaInPlayerImpl()
        {
            LoadMediaInPlayerImpl(Braveren.TaltaNia.MTime.Unassigned, false);
        }

        private void LoadMediaInPlayerImpl(MTime FirstSeekPosition)
        {
            LoadMediaInPlayerImpl(FirstSeekPosition, false);
        }


        /// <summary>
        /// Does nothing unless both a playee and a player exist. Otherwise it may show the
        /// effect-system wait message, copies the option properties onto the player and playee,
        /// hands the playee over, narrows the player range to the clip, publishes StartPos/EndPos
        /// and recomputes the aspect ratio.
        /// </summary>
        private void LoadMediaInPlayerImpl(MTime FirstSeekPosition, bool bNoCompile)
        {
            if (Playee != null && Player != null)
            {
                IEffectManager effectManager = PublicInterface.Get<IEffectManager>();

                //Force Fitler load in modal dialog.
                //
                if (effectManager != null)
                {

                    // The wait message is shown only while the effect manager reports that its
                    // Content-priority group is not yet initialized.
                    if (!effectManager.IsPrioGroupInitialized(OperatorLoadingPriority.Content))
                    {
                        IDesktop desktopModel = PublicInterface.Get<IDesktop>();
                        desktopModel?.ShowEffectSystemWaitMessage(false, true);
                    }
                }

                // Options are applied before SetPlayee hands the playee to the player.
                Player.Playback_Quality = PlaybackQualityMode;
                Player.Playback_DisplayMode = PlaybackDisplayMode;
                Player.ForceCPUDisplay = ForceCPUDisplay;
                Player.ForceDisplayQuality = ForceDisplayQuality;
                if (IgnoreClipInOut)
                {
                    Playee.SetBoundaryMode(PlayeeBoundaryMode.MoreFrames);
                }
                Playee.SetPreviewAdjustMode(ForceRescaleForPreview);

                IDVDPlayee dvdPlayee = Playee as IDVDPlayee;
                // The cast result is used only when the type test also passes, so dvdPlayee is
                // never null inside the branch.
                if (IgnoreFirstMenu && Playee is IDVDPlayee)
                {
                    dvdPlayee.SetSelectedMenu(-1);
                }

                // With bNoCompile false the two-argument SetPlayee overload is used, so the flag
                // is passed on only when it is set.
                if (bNoCompile)
                {
                    Player.SetPlayee(Playee, FirstSeekPosition, bNoCompile);
                }
                else
                {
                    Player.SetPlayee(Playee, FirstSeekPosition);
                }

                //keep the player stard and end values in range
                if (_iClip != null)
                {
                    // The range is only ever narrowed, never widened. For example, a player range
                    // of 0–10 s with a clip range of 2–8 s becomes 2–8 s, while a clip of 0–12 s
                    // leaves 0–10 s. Callers that set _iClip do so before calling this method.
                    if (_iClip.ClipIn > _iPlayer.Start)
                    {
                        _iPlayer.Start = _iClip.ClipIn;
                    }

                    if (_iClip.ClipOut < _iPlayer.End)
                    {
                        _iPlayer.End = _iClip.ClipOut;
                    }
                }

                // Read back after clamping so the bound properties show the range the player will
                // actually use.
                StartPos = _iPlayer.Start;
                EndPos = _iPlayer.End;

                UpdateAspectRatio();
            }
        }

        /// <summary>
        /// Loads a media file by name. The same name as the current file skips everything except
        /// the player rebuild. Null or empty leaves nothing loaded when an asset was loaded before.
        /// A video whose media object reports infinite duration stays loaded but has IsPlayable set
        /// to false.
        /// </summary>
        public void SetFile(string Filename)
        {
            // The player is rebuilt on every call, before the filename comparison.
            CheckCreateNewPlayerImpl(hWnd, null);

            if (Filename != _Filename)
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                // _Filename is updated only for a non-empty name; Unload resets it to "" when
                // something was loaded.
                if (!String.IsNullOrEmpty(Filename))
                {
                    _Filename = Filename;

                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();
                    Playee = playeeCont.CreatePlayee(Filename);

                    if (Playee != null)
                    {
                        LoadMediaInPlayerImpl();
                        IsAssetLoaded = true;

                        IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
                        bool opened = true;
                        // Without a media manager the file is assumed playable.
                        if (mediaManager != null)
                        {
                            SourceCategories category = mediaManager.QueryFilename(_Filename);
                            if (category == SourceCategories.Video)
                            {
                                IMediaObject fileObject = mediaManager.GetMediaObject(_Filename, SourceCategories.Video);
                                if (fileObject != null)
                                {
                                    // An infinite duration is taken to mean the video cannot be
                                    // played, which sets IsPlayable to false below.
                                    if (fileObject.Duration == MTime.PInfinity)
                                    {
                                        opened = false;
                                    }
                                }
                            }
                        }

                        IsPlayable = opened;
                    }
                }
            }
        }

        /// <summary>
        /// Set only by SetDocument and notified under "CurrentClip", unlike Clip, which every
        /// loader changes.
        /// </summary>
        private IBaseClip _currentClip;
        public Braveren.TaltaNia.IBaseClip CurrentClip
        {
            get
            {
                return _currentClip;
            }
            set
            {
                _currentClip = value;
                OnPropertyChanged("CurrentClip");
            }
        }

        /// <summary>
        /// Remembered so Unload can rebuild the player with the same window handle and custom info.
        /// </summary>
        private IntPtr _CurHWnd = IntPtr.Zero;
        private object _CurInfo;
        /// <summary>
        /// The last non-default display mode seen on a player being replaced; the Player setter
        /// applies it to the next player so a stereo choice survives player rebuilds.
        /// </summary>
        private PlaybackDisplayMode pStereo;
        /// <summary>
        /// Despite the name, this calls CreatePlayer every time the controller exists. It passes
        /// the new window and info, the current _iPlayer and the previously stored info; the result
        /// goes through the Player setter, which closes and unhooks the old player if a different
        /// instance comes back. Dispatcher.CurrentDispatcher belongs to the calling thread and is
        /// created if that thread has none.
        /// </summary>
        private void CheckCreateNewPlayerImpl(IntPtr HWnd, object customInfo)
        {
            IPlayerController playerCont = PublicInterface.Get<IPlayerController>();

            if (playerCont != null)
            {
                // The previous info has to be captured before _CurInfo is overwritten so both
                // values reach the controller.
                object customInfo1 = _CurInfo;
                _CurInfo = customInfo;
                _CurHWnd = HWnd;
                Player = playerCont.CreatePlayer(HWnd, customInfo, _iPlayer, customInfo1, new UIDispatcher(Dispatcher.CurrentDispatcher));

            }
        }

        /// <summary>
        /// Loads an object from a document. A null objectID means the document's root object, and
        /// an IClip is unwrapped to its base clip. Passing the same document again reloads nothing,
        /// even when objectID differs; only CurrentClip is cleared and the player rebuilt.
        /// </summary>
        public void SetDocument(IDocument document, ID objectID, MTime firstSeekPos, object customInfo)
        {
            // Cleared first so bindings see no clip while the load runs; it is set again below
            // when the object resolves to a base clip.
            CurrentClip = null;

            CheckCreateNewPlayerImpl(hWnd, customInfo);

            if (document != _iDocument)
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                if (document != null)
                {

                    _iDocument = document;
                    _iSource = null;

                    // The same fallback to RootObjectId is used again when the playee is created,
                    // so the snapshot and the playee refer to the same object.
                    IObjectSnapshot doc = _iDocument.GetObject(objectID != null ? objectID : _iDocument.RootObjectId);
                    IClip clip = doc.As<IClip>();
                    // A clip is replaced by its base clip, so _iClip and CurrentClip always hold
                    // the underlying base clip.
                    if (clip != null)
                    {
                        doc = clip.BaseClip;
                    }

                    IBaseClip baseclip = doc.As<IBaseClip>();
                    CurrentClip = baseclip;
                    _iClip = baseclip;
                    if (baseclip != null)
                    {
                        IsVideo = GetIsVideo(baseclip);
                        HasAudio = GetHasAudio(baseclip);

                        // An image source comes from the external media's video object when there
                        // is one; only when the clip has no IMediaExtern is the clip itself tried
                        // as an IImageSource.
                        IMediaExtern mediaExtern = baseclip.As<IMediaExtern>();
                        if (mediaExtern != null)
                        {
                            IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Video);
                            if (mediaObject != null)
                            {
                                _iSource = mediaObject.As<IImageSource>();
                            }

                        }
                        else
                        {
                            IImageSource imageSource = baseclip.As<IImageSource>();
                            if (imageSource != null)
                            {
                                _iSource = imageSource;
                            }
                        }
                    }

                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();
                    Playee = playeeCont.CreatePlayee(objectID != null ? objectID : _iDocument.RootObjectId);
                    // Unlike SetClip, a null playee here is recorded explicitly as not loaded.
                    if (Playee != null)
                    {
                        LoadMediaInPlayerImpl(firstSeekPos);
                        IsAssetLoaded = true;
                    }
                    else
                    {
                        IsAssetLoaded = false;
                    }

                    OnPropertyChanged("Clip");
                    // Set true after any non-null document, whether or not a playee was created.
                    IsPlayable = true;
                }
            }
        }
        /// <summary>
        /// The convenience overloads below forward with the root object, an unassigned seek
        /// position and no custom info as defaults.
        /// </summary>
        public void SetDocument(IDocument document)
        {
            SetDocument(document, null, MTime.Unassigned, null);
        }
        public void SetDocument(IDocument document, object customInfo)
        {
            SetDocument(document, null, MTime.Unassigned, customInfo);
        }
        public void SetDocument(IDocument document, MTime firstSeekPos)
        {
            SetDocument(document, null, firstSeekPos, null);
        }
        public void SetDocument(IDocument document, ID objectID)
        {
            SetDocument(document, objectID, MTime.Unassigned, null);
        }

        /// <summary>
        /// Forwards with an unassigned first seek position.
        /// </summary>
        public void SetClip(IBaseClip clip)
        {
            SetClip(clip, MTime.Unassigned);
        }

        /// <param name="clip">Clip to play</param>
        public void SetClip(IBaseClip clip, MTime firstSeekPos)
        {
            // Rebuilds the player, then reloads only when clip differs from the current one.
            // Passing null after something was loaded leaves the model empty.
            CheckCreateNewPlayerImpl(hWnd, null);

            if (clip != _iClip)
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                if (clip != null)
                {
                    _iClip = clip;
                    OnPropertyChanged("Clip");

                    // Cleared first so a clip without external video media ends up with no image
                    // source.
                    _iSource = null;

                    IsVideo = GetIsVideo(clip);
                    HasAudio = GetHasAudio(clip);

                    IMediaExtern mediaExtern = _iClip.As<IMediaExtern>();
                    if (mediaExtern != null)
                    {
                        IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Video);
                        if (mediaObject != null)
                        {
                            _iSource = mediaObject.As<IImageSource>();
                        }
                    }

                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();
                    // LoadMediaInPlayerImpl returns early when this yields null, yet IsAssetLoaded
                    // is still set below.
                    Playee = playeeCont.CreatePlayee(_iClip.ObjectId);
                    LoadMediaInPlayerImpl(firstSeekPos);
                    IsAssetLoaded = true;
                    IsPlayable = true;
                }
            }
        }

        /// <summary>
        /// Forwards with an unassigned first seek position.
        /// </summary>
        public void SetClip(ITrack track, IBaseClip clip,bool bEntireTrackToPlay = false)
        {
            SetClip(track, clip, MTime.Unassigned, bEntireTrackToPlay);
        }

        /// <summary>
        /// The settings SetTrack last loaded with, compared on the next call to choose between a
        /// full reload and an in-place mask update; UInt32.MaxValue means no document is cached.
        /// </summary>
        private uint _maskDocId = UInt32.MaxValue;
        private bool _display3D = false;
        private bool _isMaskObjectPreviewMode = false;
        private bool _isShowWholeObject = true;
        private bool _isMaskObjectSemiTransparent = false;
        /// <summary>
        /// _trackID is shared by SetTrack, SetColorGradeClip and their reset paths; _clipID is used
        /// only by SetColorGradeClip.
        /// </summary>
        private ID _trackID = null;
        private ID _clipID = null;

        /// <summary>
        /// Previews a track of a sequence. Null or undocumented inputs unload and reset the cache.
        /// A changed document, track or display flag, or forceNew, builds a new track playee.
        /// Otherwise the existing playee is told about the new mask settings without reloading.
        /// Both paths end with a one-frame redraw request.
        /// </summary>
        public void SetTrack(ITrack track, ISequence seq, MTime firstSeekPos, VideoFormat videoFormat,
            bool display3D, bool isMaskObjectPreviewMode, bool isShowWholeObject,bool isMaskObjectSemiTransparent, bool forceNew)
        {
            CheckCreateNewPlayerImpl(hWnd, null);

            //check if the track don't belong to current document, i.e. no document associated with the seq and track object Id;

            IGetDocumentID docID1 = ((seq == null) ? null : (seq.ObjectId as IGetDocumentID));
            // Returns to the same state as a fresh instance's cache, so the next valid call always
            // counts as a change and reloads.
            if (track == null || seq == null || docID1 == null || (docID1.GetDocID() == UInt32.MaxValue))
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                _trackID = null;
                _iClip = null;
                _iSource = null;

                _maskDocId = UInt32.MaxValue;
                _display3D = false;
                _isMaskObjectPreviewMode = false;
                _isShowWholeObject = true;
                _isMaskObjectSemiTransparent = false;

                OnPropertyChanged("Clip");
                return;
            }

            IDocumentManager docMgt = PublicInterface.Get<IDocumentManager>();
            IDocument doc = docMgt.GetDocument(docID1.GetDocID());
            // An unknown document returns without touching the current playee or cache.
            if (doc == null)
                return;

            bool bLoad = false;
            {
                // Any single difference triggers a reload; for example, toggling only display3D on
                // the same track of the same document rebuilds the playee.
                bLoad = _maskDocId != doc.DocumentId || display3D != _display3D ||isMaskObjectPreviewMode != _isMaskObjectPreviewMode || isShowWholeObject != _isShowWholeObject || isMaskObjectSemiTransparent != _isMaskObjectSemiTransparent ||
                    _trackID != track.ObjectId;
                // Stored before the decision, so the cache follows the latest track even on the
                // in-place path.
                _trackID = track.ObjectId;
                if (forceNew)
                    bLoad = true;
                if (bLoad)
                {
                    _maskDocId = doc.DocumentId;
                    _display3D = display3D;
                    _isMaskObjectPreviewMode = isMaskObjectPreviewMode;
                    _isShowWholeObject = isShowWholeObject;
                    _isMaskObjectSemiTransparent = isMaskObjectSemiTransparent;
                    if (IsAssetLoaded)
                    {
                        Unload();
                    }

                    _iClip = null;
                    _iSource = null;

                    _iTrack = track;

                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();

                    // When creation throws, the same reset as for invalid input runs and the
                    // method returns, so the next identical call reloads from scratch.
                    try
                    {
                        Playee = playeeCont.CreateTrackPlayee(seq.ObjectId, track.ObjectId, videoFormat, _isMaskObjectPreviewMode, _isShowWholeObject,_isMaskObjectSemiTransparent, _display3D);
                    }
                    catch
                    {
                        Playee = null;

                        if (IsAssetLoaded)
                        {
                            Unload();
                        }

                        _trackID = null;
                        _iClip = null;
                        _iSource = null;

                        _maskDocId = UInt32.MaxValue;
                        _display3D = false;
                        _isMaskObjectPreviewMode = false;
                        _isShowWholeObject = true;
                        _isMaskObjectSemiTransparent = false;

                        OnPropertyChanged("Clip");
                        return;
                    }
                    // The clip exposed as Clip is the playee's display sequence, not the track; it
                    // stays null when the playee is not an ISequencePlayee or has no display
                    // sequence.
                    if (Playee is ISequencePlayee)
                    {
                        ISequence displaySequence = (Playee as ISequencePlayee).DisplaySequence;
                        if (displaySequence != null)
                        {
                            _iClip = displaySequence.As<IBaseClip>();
                        }
                    }


                    IsVideo = GetIsVideo(_iClip);
                    HasAudio = GetHasAudio(_iClip);

                    IMediaExtern mediaExtern = _iClip.As<IMediaExtern>();
                    if (mediaExtern != null)
                    {
                        IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Video);
                        if (mediaObject != null)
                        {
                            _iSource = mediaObject.As<IImageSource>();
                        }
                    }

                    LoadMediaInPlayerImpl(firstSeekPos);
                    OnPropertyChanged("Clip");
                    IsAssetLoaded = true;
                    IsPlayable = true;
                }
                else
                {
                    // The cached flags are updated so the next comparison uses them, while the
                    // playee is adjusted asynchronously rather than rebuilt.
                    _display3D = display3D;
                    _isMaskObjectPreviewMode = isMaskObjectPreviewMode;
                    _isShowWholeObject = isShowWholeObject;
                    _isMaskObjectSemiTransparent = isMaskObjectSemiTransparent;
                    // The preview-mask call is used only when preview mode is on and the playee
                    // supports it; otherwise a sequence playee receives the 3D flag instead.
                    IPanelAssetPreviewSequencePlayee pReviewPlayee = Playee as IPanelAssetPreviewSequencePlayee;
                    if (pReviewPlayee != null && _isMaskObjectPreviewMode)
                    {
                        pReviewPlayee.AsycMaskProperty_MaskPanelAssetPreview(seq.ObjectId, track.ObjectId, !_isMaskObjectSemiTransparent);
                    }
                    else
                    {
                        ISequencePlayee seqP = Playee as ISequencePlayee;
                        if (seqP != null)
                        {
                            seqP.AsycMaskProperty(seq.ObjectId, track.ObjectId, _display3D);
                        }
                    }
                }
                // Raised on both paths so the view redraws the current frame after the change.
                OnPropertyChanged("ForceUpdateOneFrame");
            }
        }
        /// <summary>
        /// Document cache for SetColorGradeClip, kept apart from SetTrack's _maskDocId.
        /// </summary>
        private uint _curDocId = UInt32.MaxValue;
        /// <summary>
        /// Previews a clip for color grading. The document is found through the track's object ID.
        /// A changed document, track or clip, or forceNew, rebuilds the playee; otherwise the
        /// existing color-grade playee just re-syncs its corrections.
        /// </summary>
        public void SetColorGradeClip(ITrack track, IBaseClip clip, VideoFormat videoFormat, MTime firstSeekPos, bool forceNew)
        {
            CheckCreateNewPlayerImpl(hWnd, null);

            //check if the track don't belong to current document, i.e. no document associated with the seq and track object Id;
            IGetDocumentID docID1 = (track != null ? track.ObjectId : null) as IGetDocumentID;
            // Invalid input unloads and clears the shared track and clip IDs but leaves _curDocId,
            // so a later valid call still compares against the last document.
            if (track == null || clip == null || docID1 == null || (docID1.GetDocID() == UInt32.MaxValue))
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                _clipID = null;
                _trackID = null;
                _iClip = null;
                _iSource = null;
                OnPropertyChanged("Clip");
                return;
            }

            IDocumentManager docMgt = PublicInterface.Get<IDocumentManager>();
            IDocument doc = docMgt.GetDocument(docID1.GetDocID());
            if (doc == null)
                return;

            bool bLoad = false;
            {
                // Unlike SetTrack, the display format is not part of the comparison; a changed
                // videoFormat alone takes effect only with forceNew.
                bLoad = _curDocId != doc.DocumentId || _trackID != track.ObjectId
                     || _clipID != clip.ObjectId;
                _trackID = track.ObjectId;
                _clipID = clip.ObjectId;
                if (forceNew)
                    bLoad = true;

                if (bLoad)
                {
                    _curDocId = doc.DocumentId;
                    if (IsAssetLoaded)
                    {
                        Unload();
                    }

                    _iClip = null;
                    _iSource = null;

                    _iTrack = track;

                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();

                    // Not wrapped in a try, so an exception from the controller propagates to the
                    // caller after Unload has already run.
                    Playee = playeeCont.CreateColorGradePlayee(track.ObjectId, clip.ObjectId, videoFormat);
                    if (Playee is ISequencePlayee)
                    {
                        ISequence displaySequence = (Playee as ISequencePlayee).DisplaySequence;
                        if (displaySequence != null)
                        {
                            _iClip = displaySequence.As<IBaseClip>();
                        }
                    }


                    IsVideo = GetIsVideo(_iClip);
                    HasAudio = GetHasAudio(_iClip);

                    IMediaExtern mediaExtern = _iClip.As<IMediaExtern>();
                    if (mediaExtern != null)
                    {
                        IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Video);
                        if (mediaObject != null)
                        {
                            _iSource = mediaObject.As<IImageSource>();
                        }
                    }

                    LoadMediaInPlayerImpl(firstSeekPos);

                    OnPropertyChanged("Clip");
                    IsAssetLoaded = true;
                    IsPlayable = true;
                }
                else
                {
                    // Only a color-grade playee can sync in place; any other playee is left
                    // unchanged on this path.
                    IColorGradeSequencePlayee pReviewPlayee = Playee as IColorGradeSequencePlayee;
                    if (pReviewPlayee != null)
                    {
                        pReviewPlayee.SyncCorrections(track.ObjectId, clip.ObjectId);
                    }
                }
                // Requests a one-frame redraw whether or not the playee was rebuilt.
                OnPropertyChanged("ForceUpdateOneFrame");
            }
        }
        /// <summary>
        /// Plays a clip in the context of its track. It reloads when either the clip or the track
        /// differs from the current one, and builds the playee with DropZoneVideoFormat, so that
        /// property must be set before calling.
        /// </summary>
        public void SetClip(ITrack track, IBaseClip clip, MTime firstSeekPos,bool bEntireTrackToPlay = false)
        {
            CheckCreateNewPlayerImpl(hWnd, null);

            // Compares against _iClip, which after a load may hold the display sequence rather
            // than the clip passed in, so repeating the same arguments can still cause a reload.
            if (clip != _iClip || track != _iTrack)
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                if (clip != null && track != null)
                {
                    _iClip = null;
                    _iSource = null;

                    // Notified while _iClip is null so bindings clear before the new clip is
                    // resolved.
                    OnPropertyChanged("Clip");
                    _iTrack = track;
                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();
                    // bEntireTrackToPlay is passed through to the controller unchanged.
                    Playee = playeeCont.CreatePlayee(track.ObjectId, clip.ObjectId, DropZoneVideoFormat, bEntireTrackToPlay);

                    if (Playee is ISequencePlayee)
                    {
                        ISequence displaySequence = (Playee as ISequencePlayee).DisplaySequence;
                        if (displaySequence != null)
                        {
                            _iClip = displaySequence.As<IBaseClip>();
                        }
                    }
                    else
                    {
                        // A non-sequence playee keeps the caller's clip as Clip.
                        _iClip = clip;
                    }

                    IsVideo = GetIsVideo(_iClip);
                    HasAudio = GetHasAudio(_iClip);

                    IMediaExtern mediaExtern = _iClip.As<IMediaExtern>();
                    if (mediaExtern != null)
                    {
                        IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Video);
                        if (mediaObject != null)
                        {
                            _iSource = mediaObject.As<IImageSource>();
                        }

                    }
                    LoadMediaInPlayerImpl(firstSeekPos);
                    IsAssetLoaded = true;
                    IsPlayable = true;
                }
            }
        }

        /// <summary>
        /// Forwards with an unassigned first seek position.
        /// </summary>
        public void SetEWPInput(IObjectSnapshot iEWP, IBaseClip iBC)
        {
            SetEWPInput(iEWP, iBC, MTime.Unassigned);
        }

        /// <summary>
        /// Works like the track overload of SetClip, but the reload test uses the iEWP snapshot and
        /// the playee comes from CreateEWPInputPlayee.
        /// </summary>
        public void SetEWPInput(IObjectSnapshot iEWP, IBaseClip clip, MTime firstSeekPos)
        {
            CheckCreateNewPlayerImpl(hWnd, null);

            if (clip != _iClip || iEWP != _iEWP)
            {
                if (IsAssetLoaded)
                {
                    Unload();
                }

                if (clip != null && iEWP != null)
                {
                    _iClip = null;
                    _iSource = null;

                    OnPropertyChanged("Clip");
                    _iEWP = iEWP;
                    IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();
                    Playee = playeeCont.CreateEWPInputPlayee(_iEWP.ObjectId, clip.ObjectId);

                    if (Playee is ISequencePlayee)
                    {
                        ISequence displaySequence = (Playee as ISequencePlayee).DisplaySequence;
                        if (displaySequence != null)
                        {
                            _iClip = displaySequence.As<IBaseClip>();
                        }
                    }
                    else
                    {
                        _iClip = clip;
                    }

                    IsVideo = GetIsVideo(_iClip);
                    HasAudio = GetHasAudio(_iClip);

                    IMediaExtern mediaExtern = _iClip.As<IMediaExtern>();
                    if (mediaExtern != null)
                    {
                        IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Video);
                        if (mediaObject != null)
                        {
                            _iSource = mediaObject.As<IImageSource>();
                        }
                    }

                    LoadMediaInPlayerImpl(firstSeekPos);
                    IsAssetLoaded = true;
                    IsPlayable = true;
                }
            }
        }

        /// <summary>
        /// Forwards with the normal compile path.
        /// </summary>
        public void Load(ID objectID, object customInfo, MTime firstSeekPos)
        {
            Load(objectID, customInfo, firstSeekPos, false);
        }

        /// <summary>
        /// Always unloads and reloads, with no same-object check. The video and audio flags are
        /// fixed to video without audio instead of being read from the object, and _iClip is not
        /// set, so LoadMediaInPlayerImpl does no range clamping after an unload.
        /// </summary>
        public void Load(ID objectID, object customInfo, MTime firstSeekPos, bool bNoCompile)
        {
            CheckCreateNewPlayerImpl(hWnd, customInfo);

            // CheckCreateNewPlayerImpl above has already stored customInfo, so the player Unload
            // rebuilds uses the new info.
            if (IsAssetLoaded)
            {
                Unload();
            }

            IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();
            Playee = playeeCont.CreatePlayee(objectID);

            if (Playee != null)
            {
                LoadMediaInPlayerImpl(firstSeekPos, bNoCompile);

                IsVideo = true;
                HasAudio = false;

                IsAssetLoaded = true;
                IsPlayable = true;
            }
        }

        public void Load(ID objectID, object customInfo)
        {
            Load(objectID, customInfo, MTime.Unassigned);
        }

        /// <summary>
        /// Does nothing unless an asset is loaded. Otherwise it closes the player and immediately
        /// builds a replacement for the remembered window and info, then clears every source
        /// reference and the filename so the next Set* call compares against an empty state.
        /// </summary>
        public void Unload()
        {
            if (IsAssetLoaded)
            {
                // Cleared first, so IsVideo and HasAudio already report false while the rest of
                // the teardown runs.
                IsAssetLoaded = false;

                if (_iPlayer != null)
                {
                    _iPlayer.Close();
                    Player = null;
                    //since always one playee instance of IPlayer, we should always create an instance for the IPlayer.
                    CheckCreateNewPlayerImpl(_CurHWnd, _CurInfo);
                }

                // The document is cleared here, so a later SetDocument with the same document
                // counts as a change and reloads.
                _iDocument = null;
                _iSource = null;
                _iClip = null;
                OnPropertyChanged("Clip");
                _iEWP = null;

                IsVideo = false;
                HasAudio = false;

                _Filename = "";
            }
        }


        /// <summary>
        /// Notifies only on an actual change; the IsAssetLoaded setter flips it to match the loaded
        /// source.
        /// </summary>
        private bool _VideoMode = true;
        public bool VideoMode
        {
            get
            {
                return _VideoMode;
            }
            set
            {
                if (_VideoMode != value)
                {
                    _VideoMode = value;
                    OnPropertyChanged("VideoMode");
                }
            }
        }

        /// <summary>
        /// The getter is gated on IsAssetLoaded, so the stored flag can be set before loading
        /// finishes without being visible until then.
        /// </summary>
        bool _IsVideo;
        public bool IsVideo
        {
            get
            {
                return IsAssetLoaded && _IsVideo;
            }

            protected set
            {
                _IsVideo = value;
                OnPropertyChanged("IsVideo");
            }
        }
        /// <summary>
        /// Raises no notification; read only when the track overload of SetClip creates its playee.
        /// </summary>
        private VideoFormat _dropZoneVideoFormat;
        public VideoFormat DropZoneVideoFormat
        {
            get
            {
                return _dropZoneVideoFormat;
            }
            set
            {
                if (_dropZoneVideoFormat != value)
                {
                    _dropZoneVideoFormat = value;
                }
            }
        }

        /// <summary>
        /// Notifies on every set, even when the value is unchanged.
        /// </summary>
        private bool _HideInlayHWnd;
        public bool HideInlayHWnd
        {
            get
            {
                return _HideInlayHWnd;
            }
            set
            {
                _HideInlayHWnd = value;
                OnPropertyChanged("HideInlayHWnd");
            }
        }

        private bool _forceDXMode;
        public bool ForceDXMode
        {
            get
            {
                return _forceDXMode;
            }
            set
            {
                if (_forceDXMode != value)
                {
                    _forceDXMode = value;
                    OnPropertyChanged("ForceDXMode");
                }
            }
        }

        /// <summary>
        /// Gated on IsAssetLoaded in the same way as IsVideo.
        /// </summary>
        bool _HasAudio;
        public bool HasAudio
        {
            get
            {
                return IsAssetLoaded && _HasAudio;
            }

            protected set
            {
                _HasAudio = value;
                OnPropertyChanged("HasAudio");
            }
        }

        /// <summary>
        /// Tests the Video bit of the clip's categories. A clip with Video|Audio yields true here
        /// and in GetHasAudio; a null clip or one without ICategories yields false.
        /// </summary>
        private bool GetIsVideo(IBaseClip clip)
        {
            bool bIsVideo = false;
            if (clip != null)
            {
                ICategories categories = clip.As<ICategories>();

                if (categories != null)
                {
                    bIsVideo = (categories.Categories & SourceCategories.Video) != 0;
                }
            }

            return bIsVideo;
        }
        /// <summary>
        /// Tests the Audio bit in the same way.
        /// </summary>
        private bool GetHasAudio(IBaseClip clip)
        {
            bool bHasAudio = false;

            if (clip != null)
            {
                ICategories categories = clip.As<ICategories>();
                bool isSequence = clip.As<ISequence>() != null;

                if (categories != null)
                {
                    bHasAudio = (categories.Categories & SourceCategories.Audio) != 0;
                }
            }

            return bHasAudio;
        }

        /// <summary>
        /// Checks if some object ID is supported to play in BasePlayerModel
        /// </summary>
        /// <param name="objectID">the object ID to check for</param>
        /// <returns>true if object is supported</returns>
        public bool CanLoad(ID objectID)
        {
            // A missing controller means nothing can be loaded, so this returns false instead of
            // throwing.
            IPlayeeController playeeCont = PublicInterface.Get<IPlayeeController>();

            if (playeeCont == null)
            {
                return false;
            }

            return playeeCont.CanCreatePlayee(objectID);
        }

        /// <summary>
        /// Suspend the underlying player. 
        /// </summary>
        public void Suspend()
        {
            if (_iPlayer != null)
            {
                _iPlayer.Suspend();
            }
        }

        /// <summary>
        /// Passes true to the player's Suspend overload; Suspend above calls it without an
        /// argument.
        /// </summary>
        public void SuspendClose()
        {
            if (_iPlayer != null)
            {
                _iPlayer.Suspend(true);
            }
        }

        /// <summary>
        /// Resume the underlying player
        /// </summary>
        public void Resume()
        {
            if (_iPlayer != null)
            {
                _iPlayer.Resume();
            }
        }

        /// <summary>
        /// Does nothing when no player exists.
        /// </summary>
        public void Play()
        {
            if (_iPlayer != null)
            {
                _iPlayer.Play();
            }
        }

        /// <summary>
        /// Raises PropertyChanged with this name as a signal; there is no property behind it, and
        /// listeners react to the name alone.
        /// </summary>
        public void ForceUpdateOneFrame()
        {
            OnPropertyChanged("ForceUpdateOneFrame");
        }

        /// <summary>
        /// Static, resolved once when the type is first used; it may be null, which is why Position
        /// calls it with ?..
        /// </summary>
        private static IStatistics _statistics = PublicInterface.Get<IStatistics>();


        MTime _position = MTime.Zero;
        MTime _startPos = MTime.Zero;
        MTime _endPos = MTime.Zero;
        /// <summary>
        /// InlaySize and AspectRatio notify on every set; SpecialAspectRation does not notify at
        /// all.
        /// </summary>
        public Size InlaySize
        {
            get
            {
                return _inlaySize;
            }
            set
            {
                _inlaySize = value;
                OnPropertyChanged("InlaySize");
            }
        }
        public double SpecialAspectRation
        {
            get
            {
                return _specialAspectRation;
            }
            set
            {
                _specialAspectRation = value;
            }
        }
        public double AspectRatio
        {
            get
            {
                return _aspectRatio;
            }
            set
            {
                _aspectRatio = value;
                OnPropertyChanged("AspectRatio");
            }
        }
        public double PixelAspect
        {
            get
            {
                return _pixelAspect;
            }
            set
            {
                _pixelAspect = value;
                OnPropertyChanged("PixelAspect");
            }
        }
        public Size OriginalSize
        {
            get
            {
                return _OriginalSize;
            }
            set
            {
                _OriginalSize = value;
                OnPropertyChanged("OriginalSize");
            }
        }

        /// <summary>
        /// Entering full screen is refused while any instance has it open; leaving is always
        /// accepted. For example, A set true marks the flag, B set true is ignored, and after A is
        /// set false, B can enter.
        /// </summary>
        private bool _isFullScreen = false;
        public bool IsFullScreen
        {
            get
            {
                return _isFullScreen;
            }
            set
            {
                // Only a request to enter is blocked; a request to leave passes through.
                if (IsFullScreenOpened && value)
                {
                    return;
                }

                // The static flag is updated only on an actual change, so an instance that is not
                // in full screen cannot clear another instance's flag.
                if (_isFullScreen != value)
                {
                    _isFullScreen = value;
                    IsFullScreenOpened = value;
                    OnPropertyChanged("IsFullScreen");
                }
            }
        }

        /// <summary>
        /// The setter is internal, so only this assembly can mark an asset loaded. Loaders set
        /// IsVideo and HasAudio before this, so the VideoMode switch below sees the new values.
        /// </summary>
        private bool _IsAssetLoaded;
        public bool IsAssetLoaded
        {
            get
            {
                return _IsAssetLoaded;
            }
            internal set
            {
                if (_IsAssetLoaded != value)
                {
                    _IsAssetLoaded = value;
                    OnPropertyChanged("IsAssetLoaded");

                    // Video content forces VideoMode on; audio-only content forces it off; content
                    // with neither leaves it as it is.
                    if (IsAssetLoaded)
                    {
                        if (!VideoMode && IsVideo)
                        {
                            VideoMode = true;
                        }
                        else if (VideoMode && !IsVideo && HasAudio)
                        {
                            VideoMode = false;
                        }
                    }

                    // IsVideo and HasAudio are re-notified because their getters depend on
                    // IsAssetLoaded.
                    OnPropertyChanged("IsVideo");
                    OnPropertyChanged("HasAudio");
                }
            }
        }
        /// <summary>
        /// A new job ID recomputes the aspect ratio, because the video format can differ between
        /// jobs.
        /// </summary>
        private int _JobID;
        public int JobID
        {
            get { return _JobID; }
            set
            {
                if (_JobID != value)
                {
                    _JobID = value;
                    OnPropertyChanged("JobID");
                    UpdateAspectRatio();
                }
            }
        }

        private uint _oldJobID;
        /// <summary>
        /// Only stored and notified here.
        /// </summary>
        private bool _ClearOnZeroJobID;
        public bool ClearOnZeroJobID
        {
            get
            {
                return _ClearOnZeroJobID;
            }
            set
            {
                if (_ClearOnZeroJobID != value)
                {
                    _ClearOnZeroJobID = value;
                    OnPropertyChanged("ClearOnZeroJobID");
                }

            }
        }
        /// <summary>
        /// Handles every property change of the current player. It syncs JobID first, then mirrors
        /// or forwards the changed property by name; changes from other senders are ignored.
        /// </summary>
        private void PlayerChanged(object sender, PropertyChangedEventArgs e)
        {
            IPlayer p = sender as IPlayer;
            if (p == null)
            {
                return;
            }
            // Before the switch, JobID is copied whenever it differs from _oldJobID.
            if (p.JobID != _oldJobID)
            {
                JobID = (int)p.JobID;
            }

            switch (e.PropertyName)
            {
                case "State":
                    // Both Playing and Preview count as playing; any state without those bits
                    // means stopped.
                    if ((p.State & (PlayerStates.Playing | PlayerStates.Preview)) != 0)
                    {
                        IsPlaying = true;
                    }
                    else
                    {
                        IsPlaying = false;
                    }
                    break;
                case "Position":
                    // Unassigned, infinite or too-large positions are dropped, so Position keeps
                    // its last valid value.
                    if (!p.Position.IsUnassigned && !p.Position.IsInfinity && p.Position.Seconds <= 8640000)
                    {
                        Position = p.Position;
                    }
                    break;
                case "JobID":
                    // Is3DMode depends on the player's content, so a job change re-notifies it.
                    JobID = p.JobID;
                    OnPropertyChanged("Is3DMode");
                    break;
                case "OutputSettings":
                    // A change in output settings is forwarded as a "LastFramePos" notification.
                    OnPropertyChanged("LastFramePos");
                    break;
                case "Volume":
                    OnPropertyChanged("Volume");
                    break;
                case "Mute":
                    OnPropertyChanged("Mute");
                    break;
                case "Playback_DisplayMode":
                    OnPropertyChanged("Is3DMode");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Every assignment, including those driven by playback, is reported to statistics as
        /// moving activity.
        /// </summary>
        public MTime Position
        {
            get
            {
                return _position;
            }
            set
            {

                _position = value;
                _statistics?.ReportUptimeActivity(ActivityType.Moving);
                OnPropertyChanged("Position");
            }
        }
        public MTime StartPos
        {
            get
            {
                return _startPos;
            }
            set
            {
                _startPos = value;
                OnPropertyChanged("StartPos");
            }
        }

        /// <summary>
        /// True only with a player that has 3D content and a display mode other than PS_Default or
        /// PS_Stereo_Force2D.
        /// </summary>
        public bool Is3DMode
        {
            get
            {
                if (Player == null)
                    return false;
                if (Player.Has3DContent() == false)
                    return false;
                // These two modes show a 2D picture, so they count as not 3D.
                if (Player.Playback_DisplayMode == PlaybackDisplayMode.PS_Default ||
                    Player.Playback_DisplayMode == PlaybackDisplayMode.PS_Stereo_Force2D)
                    return false;

                return true;
            }
        }

        public MTime EndPos
        {
            get
            {
                return _endPos;
            }
            set
            {
                _endPos = value;
                OnPropertyChanged("EndPos");
            }
        }

        /// <summary>
        /// Protected, so derived models can reach the playee; every assignment notifies, including
        /// null.
        /// </summary>
        IPlayee _iPlayee;
        protected IPlayee Playee
        {
            get
            {
                return _iPlayee;
            }
            set
            {
                _iPlayee = value;
                OnPropertyChanged("Playee");
            }
        }
        IPlayer _iPlayer;
        /// <summary>
        /// Replacing the player detaches and closes the old one after saving its non-default
        /// display mode. The new player then gets that mode and the PlayerChanged handler.
        /// Assigning the same instance does nothing.
        /// </summary>
        public IPlayer Player
        {
            get
            {
                return _iPlayer;
            }
            set
            {
                if (_iPlayer != value)
                {
                    if (_iPlayer != null)
                    {
                        // A default mode is not saved, so a stereo choice survives a rebuild that
                        // passes through a player in default mode.
                        if (_iPlayer.Playback_DisplayMode != PlaybackDisplayMode.PS_Default)
                        {
                            pStereo = _iPlayer.Playback_DisplayMode;
                        }
                        ((INotifyPropertyChanged)_iPlayer).PropertyChanged -= PlayerChanged;
                        _iPlayer.Close();
                    }

                    _iPlayer = value;

                    if (_iPlayer != null)
                    {
                        // A debug switch can force CPU display on every new player, overriding the
                        // option applied at load.
                        if (ResDebug.Is_wPrintf_User_Level_Active(168u, 14u))
                        {
                            _iPlayer.ForceCPUDisplay = true;
                        }
                        // Player already returns the new instance at this point, so this compares
                        // the saved mode with the new player's own mode.
                        if (pStereo != Player.Playback_DisplayMode)
                        {
                            _iPlayer.Playback_DisplayMode = pStereo;
                        }
                        ((INotifyPropertyChanged)_iPlayer).PropertyChanged += PlayerChanged;
                        OnPropertyChanged("Is3DMode");
                    }
                    OnPropertyChanged("Player");
                }
            }
        }
        /// <summary>
        /// Used only to detect whether a track or EWP input changed between calls.
        /// </summary>
        private IObjectSnapshot _iTrack;
        private IObjectSnapshot _iEWP;
        private bool _IsPlaying;
        public bool IsPlaying
        {
            get
            {
                return _IsPlaying;
            }
            set
            {
                if (value != _IsPlaying)
                {
                    _IsPlaying = value;
                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        private IntPtr _hWnd;
        /// <summary>
        /// Set by CreateWin32Window and passed to every player the controller creates.
        /// </summary>
        public IntPtr hWnd
        {
            get
            {
                return _hWnd;
            }
            set
            {
                if (value != _hWnd)
                {
                    _hWnd = value;
                    OnPropertyChanged("hWnd");
                }
            }
        }
        /// <summary>
        /// Only stored and notified here.
        /// </summary>
        private IntPtr _syncMasterHWnd;
        public IntPtr SyncMasterHWnd
        {
            get
            {
                return _syncMasterHWnd;
            }
            set
            {
                if (_syncMasterHWnd != value)
                {
                    _syncMasterHWnd = value;
                    OnPropertyChanged("SyncMasterHWnd");
                }
            }
        }

        /// <summary>
        /// Always true while in full screen, whatever was set.
        /// </summary>
        private bool _enableDoubleClick;
        public bool EnableDoubleClick
        {
            get
            {
                return _enableDoubleClick || IsFullScreen;
            }
            set
            {
                _enableDoubleClick = value;
            }
        }

        /// <summary>
        /// Both commands are created in the constructor; one toggles full screen, the other only
        /// leaves it.
        /// </summary>
        ModelCommand _fullScreenCmd;
        public ICommand FullScreenCommand
        {
            get
            {
                return _fullScreenCmd;
            }
        }

        private void ExecuteFullScreen(object parameter)
        {
            IsFullScreen = !IsFullScreen;
        }

        ModelCommand _exitFullScreenCmd;
        public ICommand ExitFullScreenCommand
        {
            get
            {
                return _exitFullScreenCmd;
            }
        }

        void ExecuteExitFullScreen(object parameter)
        {
            IsFullScreen = false;
        }

        Size _OriginalSize;
        Size _inlaySize;
        double _specialAspectRation;
        double _aspectRatio;
        double _pixelAspect;
        IBaseClip _iClip;
        /// <summary>
        /// Read-only view of _iClip, notified as "Clip" by the loaders.
        /// </summary>
        public IBaseClip Clip
        {
            get
            {
                return _iClip;
            }
        }
        /// <summary>
        /// Starts empty rather than null so SetFile's comparison and Unload's reset use the same
        /// value.
        /// </summary>
        string _Filename = "";

        IDocument _iDocument;
        IImageSource _iSource;
        /// <summary>
        /// The commands are built first, then the window, so hWnd exists before any Set* or Load
        /// call passes it to the player controller.
        /// </summary>
        public BasePlayerModel()
        {
            _fullScreenCmd = new ModelCommand(new ModelCommandExecute(ExecuteFullScreen));
            _exitFullScreenCmd = new ModelCommand(new ModelCommandExecute(ExecuteExitFullScreen));
            CreateWin32Window();
        }

    }
}
