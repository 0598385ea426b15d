namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using System;
    using System.ComponentModel;


    /// <summary>
    /// Bit set of controls a transport bar shows; the named presets below combine single bits.
    /// </summary>
    [Flags]
    public enum TransportElements : int
    {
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

        ModeSwitcher    = 0x10000,
        DoNotShowSwitcher = 0x20000,

        /// <summary>
        /// Bits may repeat inside a preset because OR-ing the same bit twice changes nothing.
        /// </summary>
        Essential = ShortJump | PlayPause | JogShuttle,
        Compact = ShortJump | PlayPause,

        Timeline = LongJump | ShortJump | FrameStep | PlayPause | Loop | JogShuttle | Audio,
        /// <summary>
        /// Includes Essential, so ShortJump comes in through it.
        /// </summary>
        TimelineSource = Essential | FrameStep | PlayPause | Loop | JogShuttle | MarkInOut | Audio,
        /// <summary>
        /// Only trim controls; combine with another preset to get normal playback too.
        /// </summary>
        TimelineTrim = Trim10Step | TrimStep | TrimPlayPause,

        Editor = ShortJump | FrameStep | PlayPause | Loop | JogShuttle | Audio,
        Fullscreen = ShortJump | PlayPause | Loop,
        DVDFullscreen = PlayPause | Audio | DVD | Stop,

        InfoPlayer = LongJump | ShortJump | PlayPause | Loop | JogShuttle | Audio,
        DVDInfoPlayer = PlayPause | Audio | DVD | Stop,

        DVDTimeline = LongJump | ShortJump | FrameStep | PlayPause | Loop | JogShuttle | DVDSimulation | DVD | DVDMenu,

        PlayFlags = Frame10Step | FrameStep | PlayPause | Loop | JogShuttle | MarkInOut | Audio,

        Generic = ShortJump | FrameStep | PlayPause | Loop | JogShuttle,

        /// <summary>
        /// Covers only the low 16 bits, so ModeSwitcher and DoNotShowSwitcher are not part of All.
        /// </summary>
        All = 0xFFFF,
    }

    public interface ITransportView : IView, INotifyPropertyChanged
    {
        TransportElements Elements { get; set; }
    }
}
