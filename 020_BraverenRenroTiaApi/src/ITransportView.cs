/*
 * Defines which controls a transport view shows, as a 64-bit flag set, and the view interface that
 * carries that set in Elements. Single bits name individual buttons and displays. The named
 * combinations are presets for each kind of player, such as timeline, editor, fullscreen and DVD.
 * The last group gives alternate names for bits that already exist.
 */
namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using System;
    using System.ComponentModel;


    [Flags]
    public enum TransportElements : long
    {
        /// <summary>
        /// The bits from 0x0001 to 0x8000 fill the low 16 bits, which is exactly what All (0xFFFF)
        /// covers.
        /// </summary>
        LongJump        = 0x0001,
        ShortJump       = 0x0002,
        Frame10Step     = 0x0004,

        FrameStep       = 0x0008,

        PlayPause       = 0x0010,
        Loop            = 0x0020,
        JogShuttle      = 0x0040,
        MarkInOut       = 0x0080,

        Audio           = 0x0100,
        Trim10Step      = 0x0200,
        TrimStep        = 0x0400,
        DVDSimulation   = 0x0800,

        DVD             = 0x1000,
        DVDMenu         = 0x2000,
        Stop            = 0x4000,
        TrimPlayPause   = 0x8000,

        /// <summary>
        /// ModeSwitcher and DoNotShowSwitcher are bits 16 and 17, just above All's range, so All
        /// does not include them.
        /// </summary>
        ModeSwitcher    = 0x10000,
        DoNotShowSwitcher = 0x20000,

        /// <summary>
        /// Presets are ORs of the single bits; for example, Essential = 0x0002 | 0x0010 | 0x0040 =
        /// 0x0052.
        /// </summary>
        Essential = ShortJump | PlayPause | JogShuttle,
        Compact = ShortJump | PlayPause,

        Timeline = LongJump | ShortJump | FrameStep | PlayPause | Loop | JogShuttle | Audio,
        /// <summary>
        /// TimelineSource ORs Essential with bits Essential already holds, and a repeated bit
        /// changes nothing. The result equals ShortJump | FrameStep | PlayPause | Loop | JogShuttle
        /// | MarkInOut | Audio.
        /// </summary>
        TimelineSource = Essential | FrameStep | PlayPause | Loop | JogShuttle | MarkInOut | Audio,
        TimelineTrim = Trim10Step | TrimStep | TrimPlayPause,

        Editor = ShortJump | FrameStep | PlayPause | Loop | JogShuttle | Audio,
        Fullscreen = ShortJump | PlayPause | Loop,
        /// <summary>
        /// DVDFullscreen and DVDInfoPlayer have the same value, so a stored value cannot tell them
        /// apart, and ToString may return either name.
        /// </summary>
        DVDFullscreen = PlayPause | Audio | DVD | Stop,

        InfoPlayer = LongJump | ShortJump | PlayPause | Loop | JogShuttle | Audio,
        DVDInfoPlayer = PlayPause | Audio | DVD | Stop,

        DVDTimeline = LongJump | ShortJump | FrameStep | PlayPause | Loop | JogShuttle | DVDSimulation | DVD | DVDMenu,

        PlayFlags = Frame10Step | FrameStep | PlayPause | Loop | JogShuttle | MarkInOut | Audio,

        Generic = ShortJump | FrameStep | PlayPause | Loop | JogShuttle,

        All = 0xFFFF,

        // The other elements of the transport views, each its own bit.
        StepForward = 1L << 18,
        StepBackward = 1L << 19,
        Ffwd = 1L << 20,
        Rewind = 1L << 21,
        PlayReverse = 1L << 22,
        InPoint = 1L << 23,
        OutPoint = 1L << 24,
        CueToIn = 1L << 25,
        CueToOut = 1L << 26,
        MarkClip = 1L << 27,
        MarkWhilePlaying = 1L << 28,
        SwapInOutPoints = 1L << 29,
        Clock = 1L << 30,
        /// <summary>
        /// From bit 31 upward the values only fit because the underlying type is long. The highest
        /// bit used is 62 (PositionMenu).
        /// </summary>
        VariableClock = 1L << 31,
        TimecodeMode = 1L << 32,
        ShowTimeDisplay = 1L << 33,
        FrameNumber = 1L << 34,
        PlaybackDisplayMode = 1L << 35,
        PreviewModeChange = 1L << 36,
        Ruler = 1L << 37,
        ProgressBar = 1L << 38,
        Range = 1L << 39,
        SubClip = 1L << 40,
        MediaPicker = 1L << 41,
        JumpCut = 1L << 42,
        Keyboard = 1L << 43,
        Alt = 1L << 44,
        PlayMix = 1L << 45,
        PlayPreview = 1L << 46,
        PlaySpeed = 1L << 47,
        PlayToCenter = 1L << 48,
        GoFreeze = 1L << 49,
        CenterCluster = 1L << 50,
        SyncCluster = 1L << 51,
        Full = 1L << 52,
        StopAtEnds = 1L << 53,
        Buttons = 1L << 54,
        PlayControls = 1L << 55,
        TransportControlsWithoutAudio = 1L << 56,
        eTransportEnd = 1L << 57,
        eTransportHome = 1L << 58,
        DynamicFeedback = 1L << 59,
        StaticFeedback = 1L << 60,
        ButtonsWithoutFileBrowsing = 1L << 61,
        PositionMenu = 1L << 62,

        // Names the transport views use for the values above.
        None = 0,
        /// <summary>
        /// Each name from here on equals an earlier member, so setting Play, TransportPlay or
        /// PlayStop sets exactly the PlayPause bit.
        /// </summary>
        Play = PlayPause,
        TransportPlay = PlayPause,
        PlayStop = PlayPause,
        TransportStop = Stop,
        Cycle = Loop,
        Shuttle = JogShuttle,
        StepFrame = FrameStep,
        eTransportStep = FrameStep,
        Mark = MarkInOut,
        MarkButtons = MarkInOut,
        SelectInAndOut = MarkInOut,
        StepFwd = StepForward,
        FrameForward = StepForward,
        FrameFwd = StepForward,
        Forward = StepForward,
        StepRev = StepBackward,
        StepReverse = StepBackward,
        FrameBackward = StepBackward,
        FrameBkwd = StepBackward,
        Backward = StepBackward,
        Rew = Rewind,
        Reverse = PlayReverse,
        /// <summary>
        /// MarkIn and MarkOut are the single InPoint and OutPoint bits (23 and 24). They are not
        /// MarkInOut (0x0080), which is the bit Mark, MarkButtons and SelectInAndOut share.
        /// </summary>
        MarkIn = InPoint,
        SetInTC = InPoint,
        MarkOut = OutPoint,
        SetOutTC = OutPoint,
        TimecodeView = TimecodeMode,
        PlaybackDisplayToggleButton = PlaybackDisplayMode,
        /// <summary>
        /// eTransportAll equals All (0xFFFF), so it also leaves out every bit from 16 up.
        /// </summary>
        eTransportAll = All,
    }

    public interface ITransportView : IView, INotifyPropertyChanged
    {
        /// <summary>
        /// The elements this view shows. Set it to a preset, or OR in extra bits, for example
        /// Compact | FrameStep.
        /// </summary>
        TransportElements Elements { get; set; }
    }
}
