/*
 * Hosts a video picture that the InlayConnector engine renders for a native window handle, shown
 * either through a Win32Inlay child drawn into that handle or through a WPF Image that WPFInlay
 * fills from D3D or bitmap samples. Every 500 ms an overlap check picks a path: BufferTypeMode3
 * forces Win32, a stopped player gets WPF, and while playing Win32 is wanted only when no visible
 * WPF content may cover the picture. A request goes into TriggerWin32DisplayMode, which turns the
 * target output on early and starts an 80 ms switch timer. When that timer fires, Win32DisplayMode
 * takes the requested value and Win32DisplayModeChanged turns the old path off. Layout fits the
 * picture to an aspect ratio, which a 60 ms timer refreshes from the engine in Win32 mode. Loaded
 * and Unloaded register the handle in a shared static list, start the overlap timer or stop every
 * timer, and rebuild or dispose the Win32 child.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF.EventAggregator;

using Braveren.RenroTia.EditorComponents.Util.AggregatorEventArgs;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class BraverenInlay : Grid
    {
        /// <summary>
        /// Native window handle that keys the InlayConnector calls; a change updates the registry,
        /// mWin32Handle and the Win32 child, and resends the output flags for the new handle.
        /// </summary>
        public static readonly DependencyProperty hWndProperty =
            DependencyProperty.Register("hWnd", typeof(IntPtr), typeof(BraverenInlay), new UIPropertyMetadata(IntPtr.Zero, new PropertyChangedCallback(OnhWndChanged)));

        /// <summary>
        /// Job identifier compared with incoming OnPlayerModeChanged events. Dropping it to 0
        /// resets the engine display mode to PS_Default.
        /// </summary>
        public static readonly DependencyProperty JobIDProperty =
            DependencyProperty.Register("JobID", typeof(uint), typeof(BraverenInlay), new UIPropertyMetadata(0u, new PropertyChangedCallback(OnJobIDChanged)));

        /// <summary>
        /// Read only by OnJobIDChanged and has no callback of its own, so a change takes effect the
        /// next time JobID becomes 0.
        /// </summary>
        public static readonly DependencyProperty ClearOnZeroJobIDProperty =
            DependencyProperty.Register("ClearOnZeroJobID", typeof(bool), typeof(BraverenInlay), new UIPropertyMetadata(false));

        /// <summary>
        /// Fallback width-to-height ratio for layout, used whenever InternalAspectRatio is 0; the
        /// default is 4/3. When both are 0, layout stops fitting and stretches the children over
        /// the whole space.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty =
            DependencyProperty.Register("AspectRatio", typeof(double), typeof(BraverenInlay), new FrameworkPropertyMetadata(4.0 / 3.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Desired size reported when the parent offers infinite width or height, where no aspect
        /// fit can be computed; the default is 720 x 576.
        /// </summary>
        public static readonly DependencyProperty OriginalSizeProperty =
            DependencyProperty.Register("OriginalSize", typeof(Size), typeof(BraverenInlay), new FrameworkPropertyMetadata(new Size(720, 576), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Only acts while Win32DisplayMode is true: it moves output to the WPF image while hidden
        /// and back to the Win32 child when shown, without changing Win32DisplayMode.
        /// </summary>
        public static readonly DependencyProperty HideInlayHWndProperty =
            DependencyProperty.Register("HideInlayHWnd", typeof(bool), typeof(BraverenInlay), new UIPropertyMetadata(false, new PropertyChangedCallback(OnHideInlayHWndPropertyChanged)));

        /// <summary>
        /// Going false makes the overlap timer request WPF mode. With the performance debug level
        /// active, it also hooks or unhooks a per-frame FPS readout.
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying", typeof(bool), typeof(BraverenInlay), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsPlayingChanged)));

        /// <summary>
        /// Buffer aspect polled from the engine while in Win32 mode; 0 means unknown and defers to
        /// AspectRatio.
        /// </summary>
        public static readonly DependencyProperty InternalAspectRatioProperty =
            DependencyProperty.Register("InternalAspectRatio", typeof(double), typeof(BraverenInlay), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty PixelAspectProperty =
            DependencyProperty.Register("PixelAspect", typeof(double), typeof(BraverenInlay), new FrameworkPropertyMetadata(4.0 / 3.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Passed with hWnd to InlayConnector.UpdateMasterObject on every change.
        /// </summary>
        public static readonly DependencyProperty SyncMasterHWndProperty =
            DependencyProperty.Register("SyncMasterHWnd", typeof(IntPtr), typeof(BraverenInlay), new UIPropertyMetadata(IntPtr.Zero, new PropertyChangedCallback(OnSyncMasterHWndPropertyChanged)));

        /// <summary>
        /// Registered under the name Win32Only, so name-based lookups and metadata see that name
        /// rather than ForceWin32. The overlap timer sets it from the engine buffer type.
        /// </summary>
        public static readonly DependencyProperty ForceWin32Property =
            DependencyProperty.Register("Win32Only", typeof(bool), typeof(BraverenInlay), new UIPropertyMetadata(false, new PropertyChangedCallback(OnForceWin32PropertyChanged)));

        /// <summary>
        /// Tells the engine to copy frames to DX9 for the WPF path. The callback ORs in
        /// ForceDXPlayMode before sending it.
        /// </summary>
        public static readonly DependencyProperty CopyToDX9Property =
            DependencyProperty.Register("CopyToDX9", typeof(bool), typeof(BraverenInlay), new UIPropertyMetadata(false, new PropertyChangedCallback(OnCopyToDX9PropertyChanged)));

        /// <summary>
        /// Tells the engine to draw into the native handle. The callback sends false whenever
        /// ForceDXPlayMode is set.
        /// </summary>
        public static readonly DependencyProperty DisplayHWNDProperty =
            DependencyProperty.Register("DisplayHWND", typeof(bool), typeof(BraverenInlay), new UIPropertyMetadata(false, new PropertyChangedCallback(OnDisplayHWNDPropertyChanged)));

        /// <summary>
        /// Playback display mode sent to the engine. It is set from OnPlayerModeChanged events
        /// whose InvokedID matches JobID.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(PlaybackDisplayMode), typeof(BraverenInlay), new UIPropertyMetadata(PlaybackDisplayMode.PS_Default, new PropertyChangedCallback(OnPlaybackDisplayModeChanged)));

        /// <summary>
        /// The display path in effect: true for the Win32 child, false for the WPF image. Its
        /// callback performs the actual switch through Win32DisplayModeChanged.
        /// </summary>
        public static readonly DependencyProperty Win32DisplayModeProperty =
            DependencyProperty.Register("Win32DisplayMode", typeof(bool), typeof(BraverenInlay), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnWin32DisplayModePropertyChanged)));

        /// <summary>
        /// Requested display path. When it differs from Win32DisplayMode, it enables the target
        /// output and starts the switch timer that later copies it into Win32DisplayMode.
        /// </summary>
        public static readonly DependencyProperty TriggerWin32DisplayModeProperty =
            DependencyProperty.Register("TriggerWin32DisplayMode", typeof(bool), typeof(BraverenInlay), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnTriggerWin32DisplayModePropertyChanged)));

        /// <summary>
        /// Bitmap scaling applied to the WPF image only.
        /// </summary>
        public static readonly DependencyProperty ScalingModeProperty =
            DependencyProperty.Register("ScalingMode", typeof(BitmapScalingMode), typeof(BraverenInlay), new FrameworkPropertyMetadata(BitmapScalingMode.Unspecified, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnScalingModeChanged)));

        /// <summary>
        /// Has no change callback. It only takes effect the next time CopyToDX9, DisplayHWND,
        /// Win32DisplayMode or TriggerWin32DisplayMode changes, and then it holds the control on
        /// the DX9/WPF path.
        /// </summary>
        public static readonly DependencyProperty ForceDXPlayModeProperty =
            DependencyProperty.Register("ForceDXPlayMode", typeof(bool), typeof(BraverenInlay), new PropertyMetadata(false));

        /// <summary>
        /// Drives OnOverlapTimerChange; Loaded starts it and Unloaded stops it.
        /// </summary>
        private DispatcherTimer mOverlapTimer;
        /// <summary>
        /// One-shot 80 ms delay between a trigger change and the mode switch; OnSwitchTimerChange
        /// stops it on its first tick.
        /// </summary>
        private DispatcherTimer mSwitchTimer;
        /// <summary>
        /// Polls the engine buffer aspect into InternalAspectRatio. It is started on entering Win32
        /// mode and stopped on leaving it or on unload.
        /// </summary>
        private DispatcherTimer mWin32InlaySizeTimer;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// HWND-hosting child. Unloaded disposes it and sets it to null, and Loaded rebuilds it, so
        /// it is null between the two.
        /// </summary>
        private Win32Inlay mWin32Inlay;
        /// <summary>
        /// Last hWnd value seen by OnhWndChanged; it is handed to a Win32Inlay rebuilt in Loaded.
        /// </summary>
        private IntPtr mWin32Handle;
        /// <summary>
        /// The WPF picture element and the only child added in the constructor; the Win32 child is
        /// added beside it in Win32 mode.
        /// </summary>
        public Image mWPFImage;
        /// <summary>
        /// Fills mWPFImage from engine samples; it is not added to Children here.
        /// </summary>
        private WPFInlay mWPFInlay;

        /// <summary>
        /// True between Loaded and Unloaded; it decides whether handle changes touch the static
        /// registry.
        /// </summary>
        private bool mLoaded;

        // "static" means all Inlays in the application use this single object for syncronization
        // so use it only for read and write operations and drop the lock ASAP
        static private List<IntPtr> mHWndInlay = new List<IntPtr>();

        private const int OverlapTimerPeriod = 500; // in ms

        private const int Win32InlaySizeTimer = 60; // in ms

        /// <summary>
        /// Cached result of IsWindowTransparent. It is null until the first overlap check reaches
        /// it and is then kept for the control's lifetime.
        /// </summary>
        private bool? _bWindowTransparent = null;

        public IntPtr hWnd
        {
            get { return (IntPtr)GetValue(hWndProperty); }
            set { SetValue(hWndProperty, value); }
        }

        public uint JobID
        {
            get { return (uint)GetValue(JobIDProperty); }
            set { SetValue(JobIDProperty, value); }
        }

        public bool ClearOnZeroJobID
        {
            get { return (bool)GetValue(ClearOnZeroJobIDProperty); }
            set { SetValue(ClearOnZeroJobIDProperty, value); }
        }

        public double AspectRatio
        {
            get { return (double)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        public Size OriginalSize
        {
            get { return (Size)GetValue(OriginalSizeProperty); }
            set { SetValue(OriginalSizeProperty, value); }
        }

        public bool HideInlayHWnd
        {
            get { return (bool)GetValue(HideInlayHWndProperty); }
            set { SetValue(HideInlayHWndProperty, value); }
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public double InternalAspectRatio
        {
            get { return (double)GetValue(InternalAspectRatioProperty); }
            set { SetValue(InternalAspectRatioProperty, value); }
        }

        public double PixelAspect
        {
            get { return (double)GetValue(PixelAspectProperty); }
            set { SetValue(PixelAspectProperty, value); }
        }

        public IntPtr SyncMasterHWnd
        {
            get { return (IntPtr)GetValue(SyncMasterHWndProperty); }
            set { SetValue(SyncMasterHWndProperty, value); }
        }

        public BitmapScalingMode ScalingMode
        {
            get { return (BitmapScalingMode)GetValue(ScalingModeProperty); }
            set { SetValue(ScalingModeProperty, value); }
        }

        public bool CopyToDX9
        {
            get { return (bool)GetValue(CopyToDX9Property); }
            set { SetValue(CopyToDX9Property, value); }
        }

        public bool DisplayHWND
        {
            get { return (bool)GetValue(DisplayHWNDProperty); }
            set { SetValue(DisplayHWNDProperty, value); }
        }

        public bool Win32DisplayMode
        {
            get { return (bool)GetValue(Win32DisplayModeProperty); }
            set { SetValue(Win32DisplayModeProperty, value); }
        }

        public bool TriggerWin32DisplayMode
        {
            get { return (bool)GetValue(TriggerWin32DisplayModeProperty); }
            set { SetValue(TriggerWin32DisplayModeProperty, value); }
        }

        public bool ForceWin32
        {
            get { return (bool)GetValue(ForceWin32Property); }
            set { SetValue(ForceWin32Property, value); }
        }
        public PlaybackDisplayMode DisplayMode
        {
            get { return (PlaybackDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        public bool ForceDXPlayMode
        {
            get { return (bool)GetValue(ForceDXPlayModeProperty); }
            set { SetValue(ForceDXPlayModeProperty, value); }
        }

        private static void OnJobIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BraverenInlay inlay = d as BraverenInlay;
            uint newId = (uint)e.NewValue;
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay({0}) - PropertyChange - JobIDChanged (old: {1} - new: {2}) \n", inlay.hWnd, e.OldValue.ToString(), e.NewValue.ToString()));
            }
            // A zero JobID means no job is attached. The display mode always returns to
            // PS_Default, but queued frames are dropped and the WPF bitmap reinitialised only when
            // ClearOnZeroJobID is set.
            if (newId == 0)
            {
                InlayConnector.SetDisplayMode(inlay.hWnd, PlaybackDisplayMode.PS_Default);
                if (inlay.ClearOnZeroJobID)
                {
                    InlayConnector.ClearQueues(inlay.hWnd);
                    inlay.ClearWPF();
                }
            }
        }

        private static void OnIsPlayingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BraverenInlay inlay = d as BraverenInlay;

            bool bPlaying = (bool)e.NewValue;
            // The FPS hook is tied to the performance debug level; with that level off, IsPlaying
            // changes do nothing here.
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.Performance))
            {
                if (bPlaying)
                {
                    // Once per WPF frame, CompositionTarget_Rendering copies the engine FPS into
                    // the player model.
                    CompositionTarget.Rendering += inlay.CompositionTarget_Rendering;
                }
                else
                {
                    CompositionTarget.Rendering -= inlay.CompositionTarget_Rendering;
                    // Resets the readout so a stopped player does not keep showing its last rate.
                    BasePlayerModel model = (inlay.DataContext as BasePlayerModel);
                    if (model != null)
                        model.FPS = 0;
                }
            }
        }

        private static void OnHideInlayHWndPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - HideInlayHWnd (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;
            bool bHide = (bool)e.NewValue;

            // Passing !bHide means hiding selects WPF output and showing selects Win32 again.
            // Win32DisplayMode is left as it was, so the overlap logic keeps its state.
            if (inlay.Win32DisplayMode)
            {
                inlay.Win32DisplayModeChanged(!bHide);
            }
        }

        private static void OnCopyToDX9PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - CopyToDX9 (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;
            //
            // Once switched to DX fullscreen mode, we always need DX9 operation
            //
            bool bCopyToDx9 = inlay.ForceDXPlayMode || ((bool)e.NewValue);
            // Example: with ForceDXPlayMode true, setting CopyToDX9 to false still sends true to
            // the engine.
            InlayConnector.SetCopyToDX9(inlay.hWnd, bCopyToDx9);
        }

        private static void OnDisplayHWNDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - DisplayHWnd (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;

            //
            // Once switched to DX fullscreen mode, we always need DX9 operation
            //
            bool bDisplayMyHW = !inlay.ForceDXPlayMode && ((bool)e.NewValue);
            // Example: with ForceDXPlayMode true, setting DisplayHWND to true still sends false,
            // so the engine never draws into the handle in forced DX mode.
            InlayConnector.SetDisplayHWND(inlay.hWnd, bDisplayMyHW);
        }

        private static void OnPlaybackDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - DisplayHWnd (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;
            PlaybackDisplayMode mode = (PlaybackDisplayMode)e.NewValue;
            InlayConnector.SetDisplayMode(inlay.hWnd, mode);
        }

        private static void OnForceWin32PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - ForceWin32 (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;

            bool bForce = ((bool)e.NewValue);
            // Only true has an effect. It resets the WPF bitmap and sets Win32DisplayMode
            // directly, bypassing the switch timer; with ForceDXPlayMode set, that callback still
            // ends up in WPF. False leaves the choice to the next overlap check.
            if (bForce)
            {
                inlay.ClearWPF();
                inlay.Win32DisplayMode = true;
            }
        }

        /// <summary>
        /// The static registry is only kept while loaded; before loading, BraverenInlay_Loaded
        /// registers the handle. The engine is told about the handle swap, and the current output
        /// flags are then pushed for the new handle.
        /// </summary>
        private static void OnhWndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - hWnd (old: {0:X} - new: {1:X}) \n", (IntPtr)e.OldValue, (IntPtr)e.NewValue));
            }
            BraverenInlay inlay = d as BraverenInlay;
            IntPtr newhWnd = (IntPtr)e.NewValue;
            if (inlay.mLoaded && newhWnd != inlay.mWin32Handle)
            {
                inlay.UnregisterHwnd(inlay.hWnd);
                inlay.RegisterHWnd(newhWnd);
            }
            // Updated even while unloaded, so a Win32Inlay rebuilt on the next Loaded starts with
            // the current handle.
            inlay.mWin32Handle = newhWnd;
            if (inlay.mWin32Inlay != null)
            {
                inlay.mWin32Inlay.Win32Handle = newhWnd;
            }
            InlayConnector.UpdateHandles((IntPtr)e.OldValue, (IntPtr)e.NewValue);
            inlay.UpdateHWndState();
        }

        private static void OnScalingModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - ScalingMode (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;

            BitmapScalingMode mode = (BitmapScalingMode)e.NewValue;
            // Only the WPF image receives the scaling mode; the Win32 child is not touched.
            if (inlay.mWPFImage != null)
            {
                RenderOptions.SetBitmapScalingMode(inlay.mWPFImage, mode);
            }
        }

        private static void OnWin32DisplayModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - Win32DisplayMode (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;
            // Once switched to DX fullscreen mode, we always need DX9 operation
            //
            bool bWin32 = !inlay.ForceDXPlayMode && ((bool)e.NewValue);

            // Keeps the request in step with the applied mode, so a pending switch timer finds
            // nothing left to do. With ForceDXPlayMode set, a true value becomes a WPF request.
            inlay.TriggerWin32DisplayMode = bWin32;
            inlay.Win32DisplayModeChanged(bWin32);
        }

        private static void OnTriggerWin32DisplayModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - TriggerWin32DisplayMode (old: {0} - new: {1}) \n", e.OldValue.ToString(), e.NewValue.ToString()));
            }
            BraverenInlay inlay = d as BraverenInlay;

            // Once switched to DX fullscreen mode, we always need DX9 operation
            bool bWin32 = !inlay.ForceDXPlayMode && ((bool)e.NewValue);
            // The request already matches the applied mode, for example because a later overlap
            // tick reversed an earlier one within 80 ms, so any pending switch is cancelled.
            if (inlay.Win32DisplayMode == bWin32)
            {
                inlay.mSwitchTimer.Stop();
                return;
            }

            // The target output is turned on next to the current one before the switch. During the
            // 80 ms delay both DisplayHWND and CopyToDX9 are on, so the picture has no gap when
            // Win32DisplayMode flips.
            if (bWin32)
            {
                inlay.mWin32Inlay.bEnable = true;
                inlay.DisplayHWND = true;
                inlay.mSwitchTimer.Start();
            }
            else
            {
                inlay.mWPFInlay.bEnable = true;
                inlay.CopyToDX9 = true;
                inlay.mSwitchTimer.Start();
            }
        }

        private static void OnSyncMasterHWndPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.PropertyChanges))
            {
                ResDebug.wPrintf(AID.Debug, AID.PropertyChanges, string.Format("BraverenInlay - PropertyChange - hWnd (old: {0:X} - new: {1:X}) \n", (IntPtr)e.OldValue, (IntPtr)e.NewValue));
            }
            BraverenInlay inlay = d as BraverenInlay;
            IntPtr newValue = (IntPtr)e.NewValue;
            InlayConnector.UpdateMasterObject(inlay.hWnd, newValue);
        }

        /// <summary>
        /// Sends the stored CopyToDX9 and DisplayHWND values as they are, without the
        /// ForceDXPlayMode adjustment that the change callbacks apply.
        /// </summary>
        private void UpdateHWndState()
        {
            InlayConnector.SetCopyToDX9(hWnd, CopyToDX9);
            InlayConnector.SetDisplayHWND(hWnd, DisplayHWND);
        }

        /// <summary>
        /// Applies a display path at once. bWin32 true with HideInlayHWnd false selects the Win32
        /// child; every other combination selects the WPF image.
        /// </summary>
        private void Win32DisplayModeChanged(bool bWin32)
        {
            //
            // We always have to call InlayConnector.SetCopyToDX9(false) after InlayConnector.SetDisplayHWND(true)
            // if we dont do this we wil have a locked DirextX resource which cannot be reused
            // so ive added a OnTimer and if the value has not changed we dont take any action
            //
            if (bWin32 && !HideInlayHWnd)
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.Mode))
                {
                    ResDebug.wPrintf(AID.Debug, AID.Mode, string.Format("BraverenInlay - Change Display Mode - Activate Win32 mode \n"));
                }
                ResDebug.wPrintf(168u, 5u, "Inlay - switch mode - Activate Win32\n");

                DisplayHWND = true;
                // While this path is active, the size timer feeds the engine buffer aspect into
                // InternalAspectRatio, which triggers a new measure.
                mWin32InlaySizeTimer.Start();

                if (mWin32Inlay != null)
                {
                    mWin32Inlay.bEnable = true;
                    // Guards against adding the child twice when this runs again, for example from
                    // Loaded or a HideInlayHWnd change.
                    if (!Children.Contains(mWin32Inlay))
                    {
                        Children.Add(mWin32Inlay);
                        InvalidateVisual();
                    }
                }
                if (mWPFInlay != null)
                {
                    mWPFInlay.bEnable = false;
                }
                CopyToDX9 = false;
            }
            else
            {
                if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.Mode))
                {
                    ResDebug.wPrintf(AID.Debug, AID.Mode, string.Format("BraverenInlay - Change Display Mode - Activate WPF mode \n"));
                }
                // CopyToDX9 goes on first, so the engine produces frames for WPF before the Win32
                // child is removed and DisplayHWND turns off at the end.
                CopyToDX9 = true;
                // Pushes the engine's current frame into the WPF inlay right away rather than
                // waiting for the next sample. BufferTypeMode1 goes to the D3D image and
                // BufferTypeMode2 to the bitmap; other types are skipped.
                InlaySample mediasample = InlayConnector.GetCurrentMediaSample(hWnd);
                if (mediasample != null)
                {
                    switch (mediasample.GetType())
                    {
                        case InlaySample.BufferType.BufferTypeMode1:
                            if (mWPFInlay != null)
                            {
                                mWPFInlay.UpdateD3DImage(mediasample);
                            }
                            break;
                        case InlaySample.BufferType.BufferTypeMode2:
                            if (mWPFInlay != null)
                            {
                                mWPFInlay.UpdateIopBitmap(mediasample);
                            }
                            break;
                    }
                    // The sample is released after the switch, whatever its buffer type was.
                    mediasample.Release();
                }
                var model = this.DataContext as BasePlayerModel;
                if (model != null && null != model.Player && model.Player.IsSeeking)
                {
                    model.Player.IsSeeking = false;
                }
                if (mWPFInlay != null)
                {
                    mWPFInlay.bEnable = true;
                }
                if (mWin32Inlay != null)
                {
                    Children.Remove(mWin32Inlay);
                    mWin32Inlay.bEnable = false;
                }
                // DisplayHWND goes off last, after the WPF inlay is enabled and the Win32 child
                // has left the tree.
                DisplayHWND = false;
                mWin32InlaySizeTimer.Stop();
            }
        }

        public BraverenInlay()
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.Init))
            {
                ResDebug.wPrintf(AID.Debug, AID.Init, string.Format("BraverenInlay - Created \n"));
            }
            // Layout rounding and pixel snapping keep the fitted size on whole device pixels, in
            // line with the rounding in CalculateInlaySize.
            UseLayoutRounding = true;
            SnapsToDevicePixels = true;
            CreateWin32Inlay();
            CreateWPFInlay();
            // Only the WPF image starts in the tree; the Win32 child joins on entering Win32 mode.
            Children.Add(mWPFImage);
            // The control starts in WPF mode. CopyToDX9 = true runs its callback with hWnd still
            // IntPtr.Zero, while DisplayHWND = false equals the default and raises no callback.
            CopyToDX9 = true;
            DisplayHWND = false;
            mWin32Inlay.bEnable = false;
            mWPFInlay.bEnable = true;
            Loaded += new RoutedEventHandler(BraverenInlay_Loaded);
            Unloaded += new RoutedEventHandler(BraverenInlay_Unloaded);
            mOverlapTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(OverlapTimerPeriod), DispatcherPriority.Normal, OnOverlapTimerChange, Dispatcher);
            mWin32InlaySizeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(Win32InlaySizeTimer), DispatcherPriority.Normal, OnWin32InlaySizeTimer, Dispatcher);
            mSwitchTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.08), DispatcherPriority.Normal, OnSwitchTimerChange, Dispatcher);
            // This DispatcherTimer constructor starts the timer, so the switch timer is stopped at
            // once; it runs only after a trigger change.
            mSwitchTimer.Stop();

            _eventAggregator = EventAggregator.GetInstance();
            // Mode changes are broadcast for every job and reach every inlay; the handler keeps
            // only those whose InvokedID equals JobID.
            _eventAggregator.GetEvent<OnPlayerModeChanged>().Subscribe(OnPlayerModeChangedHandler, false);
        }

        private void OnPlayerModeChangedHandler(OnPlayerModeChangedArgs args)
        {
            if (JobID == args.InvokedID)
            {
                this.DisplayMode = args.DisplayMode;
            }
        }

        private void CreateWin32Inlay()
        {
            mWin32Inlay = new Win32Inlay();
            mWin32Inlay.SnapsToDevicePixels = true;
            mWin32Inlay.UseLayoutRounding = true;
            // Back reference plus the current handle. In the constructor mWin32Handle is still
            // IntPtr.Zero; after a reload it holds the last hWnd.
            mWin32Inlay._BraverenInlay = this;
            mWin32Inlay.Win32Handle = mWin32Handle;
        }

        private void CreateWPFInlay()
        {
            mWPFInlay = new WPFInlay();
            mWPFInlay.mBraverenInlay = this;
            mWPFImage = new System.Windows.Controls.Image();
            mWPFImage.SnapsToDevicePixels = true;
            mWPFImage.UseLayoutRounding = true;
            // Fill stretches the frame to the aspect-fitted size that layout gives the image. The
            // picture's shape therefore comes from InternalAspectRatio or AspectRatio, not from
            // the source bitmap.
            mWPFImage.Stretch = System.Windows.Media.Stretch.Fill;
            mWPFInlay.InitIopBitmap();
        }

        /// <summary>
        /// Reinitialises the WPF bitmap. It is called on a zero JobID with ClearOnZeroJobID set and
        /// when ForceWin32 turns on.
        /// </summary>
        private void ClearWPF()
        {
            if (mWPFInlay != null)
            {
                mWPFInlay.InitIopBitmap();
            }
        }

        private void RegisterHWnd(IntPtr inHWnd)
        {
            // IntPtr.Zero is never added to the shared list.
            if (inHWnd == IntPtr.Zero) return;
            lock (mHWndInlay)
            {
                mHWndInlay.Add(hWnd);
            }
        }

        private void UnregisterHwnd(IntPtr inHWnd)
        {
            // IntPtr.Zero is never looked up for removal.
            if (inHWnd == IntPtr.Zero) return;
            lock (mHWndInlay)
            {
                mHWndInlay.Remove(inHWnd);
            }
        }

        private void BraverenInlay_Loaded(object sender, RoutedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.Init))
            {
                ResDebug.wPrintf(AID.Debug, AID.Init, string.Format("BraverenInlay - Braveren Inlay Loaded \n"));
            }
            // Loaded can arrive again without an Unloaded in between; the flag stops the handle
            // from being added twice.
            if (!mLoaded)
            {
                RegisterHWnd(hWnd);
            }
            mLoaded = true;

            //Recreate mWin32Inlay object after a Unload event
            if (mWin32Inlay == null)
            {
                // The new child picks up mWin32Handle, which OnhWndChanged kept current while the
                // control was unloaded.
                CreateWin32Inlay();
            }

            if (mWPFInlay != null)
            {
                mWPFInlay.Loaded();
            }

            // Update the Display mode
            Win32DisplayModeChanged(Win32DisplayMode);

            // Force to sync current State of the HWnd
            UpdateHWndState();

            // Refresh runs only when the Win32 path is active and the child exists.
            if (Win32DisplayMode && mWin32Inlay != null)
            {
                mWin32Inlay.Refresh();
            }

            // start the overlap-dectector timer
            mOverlapTimer.Start();
        }

        private void BraverenInlay_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(AID.Debug, AID.Init))
            {
                ResDebug.wPrintf(AID.Debug, AID.Init, string.Format("BraverenInlay - Braveren Inlay Unladed \n"));
            }
            if (mLoaded)
            {
                UnregisterHwnd(hWnd);
            }
            mLoaded = false;

            // stop the overlap-detector timer
            mOverlapTimer.Stop();
            // All three timers stop, so no tick polls the engine or switches modes while the
            // control is detached.
            mSwitchTimer.Stop();
            mWin32InlaySizeTimer.Stop();

            if (mWPFInlay != null)
            {
                mWPFInlay.Unloaded();
            }

            if (mWin32Inlay != null)
            {
                // The Win32 child is disabled, detached and disposed, and mWin32Inlay stays null
                // until the next Loaded.
                mWin32Inlay.bEnable = false;
                Children.Remove(mWin32Inlay);
                mWin32Inlay.Dispose();
                mWin32Inlay = null;
            }
        }

        /// <summary>
        /// Fits the largest box of the chosen aspect into availableSize, then rounds to whole
        /// units. Example with aspect 4/3: 1000 x 500 has ratio 2 &gt; 1.333, so width becomes
        /// 666.67 and rounds to 667 while height stays 500. For 400 x 600 the ratio is 0.667, so
        /// height becomes 300 and width stays 400.
        /// </summary>
        protected Size CalculateInlaySize(Size availableSize)
        {
            double width = availableSize.Width;
            double height = availableSize.Height;
            double ratio = width / height;
            double aspectRatio = InternalAspectRatio;
            if (aspectRatio == 0)
                aspectRatio = AspectRatio;
            // With height 0 the ratio is infinite or NaN, so this test fails and height is derived
            // from width instead; 0 x 0 gives 0 x 0.
            if ((height > 0) && (ratio > aspectRatio))
            {
                width = aspectRatio * height;
            }
            else
            {
                height = width / aspectRatio;
            }
            width = Math.Round(width);
            height = Math.Round(height);
            return new Size(width, height);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // An unbounded direction leaves nothing to fit into, so OriginalSize is reported and
            // the children are not measured on this path.
            if ((double.IsInfinity(availableSize.Height)) || (double.IsInfinity(availableSize.Width)))
            {
                return OriginalSize;
            }

            // Both ratios at 0 turn fitting off, and the children are measured with, and report,
            // the whole available size.
            if ((InternalAspectRatio == 0) && (AspectRatio == 0))
            {
                // stretch to fit
                foreach (UIElement element in Children)
                {
                    element.Measure(availableSize);
                }
                return availableSize;
            }
            Size size = CalculateInlaySize(availableSize);

            foreach (UIElement element in Children)
            {
                element.Measure(size);
            }

            if (mWin32Inlay != null)
            {
                mWin32Inlay.InlaySize = new Size(size.Width, size.Height);
            }

            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Same rule as MeasureOverride. Arrange recomputes the fit from finalSize, which can
            // differ from the size offered during measure.
            if ((InternalAspectRatio == 0) && (AspectRatio == 0))
            {
                // stretch to fit
                foreach (UIElement element in Children)
                {
                    element.Arrange(new Rect(new Point(0, 0), finalSize));
                }
                return finalSize;
            }
            Size size = CalculateInlaySize(finalSize);

            foreach (UIElement element in Children)
            {
                // Every child is placed at the grid's origin with the same fitted size, so the
                // Win32 child and the image cover exactly the same area.
                element.Arrange(new Rect(new Point(0, 0), size));
            }
            return size;
        }

        public void OnSwitchTimerChange(object sender, EventArgs e)
        {
            // Fires once, 80 ms after a trigger change. Copying the trigger into Win32DisplayMode
            // makes the switch final; if the request was reversed in between, the trigger callback
            // has already stopped the timer.
            mSwitchTimer.Stop();
            Win32DisplayMode = TriggerWin32DisplayMode;
        }

        public void OnWin32InlaySizeTimer(object sender, EventArgs e)
        {
            double val = InlayConnector.GetCurrentBufferAspect(hWnd);
            // A value of 0 means the engine has no aspect yet, so the last known
            // InternalAspectRatio is kept.
            if (val != 0)
            {
                InternalAspectRatio = val;
            }
        }

        public void OnOverlapTimerChange(object sender, EventArgs e)
        {
            // BufferTypeInvalid leaves everything as it is. BufferTypeMode3 forces Win32 and ends
            // the check, and any other type clears the force before the overlap logic runs.
            InlaySample.BufferType mode = InlayConnector.GetCurrentBufferType(hWnd);
            switch (mode)
            {
                case InlaySample.BufferType.BufferTypeInvalid:
                    return;
                case InlaySample.BufferType.BufferTypeMode3:
                    ForceWin32 = true;
                    break;
                default:
                    ForceWin32 = false;
                    break;
            }
            if (ForceWin32)
                return;

            // A paused or stopped picture is shown through WPF.
            if (!IsPlaying)
            {
                TriggerWin32DisplayMode = false;
                return;
            }

            // Win32 is requested only when IsOverlap rules out any covering; every uncertain case
            // in IsOverlap returns true and keeps WPF.
            bool bOverlap = IsOverlap(mWPFImage);
            if (bOverlap)
            {
                TriggerWin32DisplayMode = false;
            }
            else
            {
                TriggerWin32DisplayMode = true;
            }
        }

        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            BasePlayerModel model = (this.DataContext as BasePlayerModel);
            if (model != null)
            {
                model.FPS = InlayConnector.GetCurrentFPS(hWnd);
            }
        }

        /// <summary>
        /// Reports whether the WPF image may be covered by other visible content, and returns true
        /// whenever that cannot be ruled out. False lets the caller choose the Win32 child.
        /// </summary>
        bool IsOverlap(FrameworkElement element)
        {
            // Letters appended along the way record how far the check got; the finally block logs
            // them together with both enable flags.
            var traceMsg = "a";

            try
            {
                if ((0 == mWPFImage.ActualWidth) || (0 == mWPFImage.ActualHeight))
                {
                    // this means that the mWPFImage is not yet really visible anywhere
                    return true;
                }

                // Cache whether the windows we're operating in is opaque or transparent.
                // In case it is opaque, we can skip the complete graphics tree walking and assume that nothing covers us.
                // WPF is not smart enough to remove the window's content from the hierarchy once its covered by another window.
                if (_bWindowTransparent == null)
                {
                    _bWindowTransparent = IsWindowTransparent(element);
                }

                if (_bWindowTransparent == true)
                {
                    // we are not enclosed by an enclosing window and nothing can be assumed
                    return true;
                }

                if (Clip != null)
                {
                    // this clips us
                    return true;
                }

                // find the root element
                DependencyObject rootElement = element;

                // Climbs to the topmost visual ancestor, so the hit test covers everything that
                // could be drawn above the image.
                while (true)
                {
                    DependencyObject parent = VisualTreeHelper.GetParent(rootElement);
                    if (null == parent)
                    {
                        break;
                    }

                    rootElement = parent;
                }

                UIElement root = rootElement as UIElement;
                Visual rootVisual = rootElement as Visual;

                // TranslatePoint is taken from the grid, and the grid's origin is also the image's
                // origin because ArrangeOverride places children at (0,0).
                var offset = TranslatePoint(new Point(0, 0), root);
                var elementRect = new Rect(offset.X, offset.Y, element.ActualWidth, element.ActualHeight);

                RectangleGeometry elementGeometry = new RectangleGeometry(elementRect);

                var _hitResultsList = new List<DependencyObject>();
                try
                {
                    // Geometry hit testing yields the visuals that intersect the image rectangle,
                    // topmost first. The filter skips elements whose Visibility is Hidden,
                    // together with their children.
                    VisualTreeHelper.HitTest(
                        rootVisual,
                        delegate (DependencyObject o)
                        {
                            if (o is UIElement)
                                if ((o as UIElement).Visibility != Visibility.Hidden)
                                    return HitTestFilterBehavior.Continue;
                                else
                                    return HitTestFilterBehavior.ContinueSkipSelfAndChildren;
                            else
                                return HitTestFilterBehavior.Continue;
                        },
                        delegate (HitTestResult result)
                        {
                            _hitResultsList.Add(result.VisualHit);
                            return HitTestResultBehavior.Continue;
                        },
                        new GeometryHitTestParameters(elementGeometry));
                }
                catch (NotSupportedException)
                {
                    return true;
                }

                if (_hitResultsList.Count == 0)
                {
                    // this is very unlikely to happen: not even our own element is covered
                    return false;
                }

                traceMsg += "f";

                // Walking from the top, reaching the image first means nothing visible lies above
                // it, so the result is false. A visible element before it means it is covered.
                // Example: an opaque panel over the image is hit first and gives true, while one
                // with Opacity 0 is passed over.
                for (int i = 0; i < _hitResultsList.Count; i++)
                {
                    if (_hitResultsList[i] == element)
                    {
                        return false;
                    }

                    traceMsg += "g";

                    if (IsVisible(_hitResultsList[i]))
                    {
                        return true;
                    }

                    traceMsg += "h";
                }

                traceMsg += "i";

                // The image itself never appeared among the hits, so covering cannot be ruled out.
                return true;
            }
            finally
            {
                // Runs on every return path of the check.
                DebugLog.Traceln(
                        2u,
                        3u,
                        "BraverenInlay(hWnd {0:x}): WPF={1}, Win32={2}, IsOverlap={3}",
                        hWnd.ToInt32(),
                        mWPFInlay.bEnable ? "ON " : "OFF",
                        mWin32Inlay.bEnable ? "ON " : "OFF",
                        traceMsg);
            }
        }

        /// <summary>
        /// Walks the visual ancestors and returns true if any Window among them allows
        /// transparency; IsOverlap then always reports a possible covering.
        /// </summary>
        bool IsWindowTransparent(FrameworkElement element)
        {
            DependencyObject rootElement = element;

            while (true)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(rootElement);
                if (null == parent)
                {
                    break;
                }

                if (parent is Window)
                {
                    if ((parent as Window).AllowsTransparency)
                    {
                        return true;
                    }
                }
                rootElement = parent;
            }

            return false;
        }
        /// <summary>
        /// Recursively requires the object and each visual ancestor to be shown. A FrameworkElement
        /// fails with Opacity 0, IsVisible false or a zero width or height; other visuals are
        /// passed through to their parent, and reaching the root succeeds.
        /// </summary>
        bool IsVisible(DependencyObject obj)
        {
            FrameworkElement element = obj as FrameworkElement;
            if (element != null)
            {
                if (element.Opacity == 0)
                {
                    return false;
                }
                if (!element.IsVisible)
                {
                    return false;
                }
                if ((element.ActualWidth == 0) || (element.ActualHeight == 0))
                {
                    return false;
                }
            }
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            if (parent == null)
            {
                return true;
            }
            else
            {
                return IsVisible(parent);
            }
        }

        public void ForceUpdateOneFrame()
        {
            mWPFInlay.ForceUpdateOneFrame = true;
        }

        /// <summary>
        /// Blanks the image and drops the engine's queued frames. If the element is a
        /// FrameworkElement with a positive size, a 96 dpi snapshot of it is then shown in the
        /// image.
        /// </summary>
        public void ResetInlay(UIElement element)
        {
            mWPFImage.Source = null;
            InlayConnector.ClearQueues(hWnd);

            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                // Sizes are truncated, so 199.8 x 100.4 renders 199 x 100; a size that truncates
                // to 0 leaves the image empty.
                int width = (int)frameworkElement.ActualWidth;
                int height = (int)frameworkElement.ActualHeight;
                if ((width > 0) && (height > 0))
                {
                    RenderTargetBitmap bmp = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                    bmp.Render(frameworkElement);
                    mWPFImage.Source = bmp;
                }
            }
        }
    }
}
