namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// Bits 0 to 8 are basic states and the top bits (28 to 31) are modifiers. Combined states
    /// below are cumulative masks, so test them with (state &amp; X) == X, not HasFlag on a single
    /// bit.
    /// </summary>
    [Flags]
    public enum PlayerStates : uint
    {
        // simple states
        None        = 0,
        Present     = (1 << 0),
        Loaded      = (1 << 1),
        Winded      = (1 << 2),
        Playing     = (1 << 3),
        Searching   = (1 << 4),
        Recording   = (1 << 5),
        Shuttle     = (1 << 6),
        Cueing      = (1 << 7),
        Preparing   = (1 << 8),
        Preview     = (1 << 9),
        Loop        = (1 << 10),
        HighLatency = (1 << 11),
        // The runtime is being suspended, or is suspended (the player closed for the while).
        Suspending  = (1 << 12),
        Suspended   = (1 << 13),
        /// <summary>
        /// 1U is needed because 1 &lt;&lt; 31 in int is negative and cannot sit in a uint enum
        /// without an unchecked cast.
        /// </summary>
        Reverse     = (1U << 31),
        Range       = (1 << 30),
        Dropped     = (1 << 29),
        Dmc         = (1 << 28),

        // combined states
        Stop        = Present | Loaded,                 // 0x00000003
        /// <summary>
        /// Pause equals Ready, so the two cannot be told apart from the value alone.
        /// </summary>
        Ready       = Present | Loaded | Winded,        // 0x00000007
        Pause       = Ready,                            // 0x00000007
        PlayFwd     = Present | Loaded | Winded | Playing,      // 0x0000000F
        PlayRev     = Reverse | PlayFwd,                        // 0x8000000F
        /// <summary>
        /// FastFwd and CueFwd share 0x87, and Rewind and CueRev share 0x80000087; ToString returns
        /// only one of each pair.
        /// </summary>
        FastFwd     = Present | Loaded | Winded | Cueing,       // 0x00000087
        Rewind      = Reverse | FastFwd,                        // 0x80000087
        ShuttleFwd  = Present | Loaded | Winded | Shuttle,      // 0x00000047
        ShuttleRev  = Reverse | ShuttleFwd,                     // 0x80000047
        SearchFwd   = Present | Loaded | Winded | Searching,    // 0x00000017
        SearchRev   = Reverse | SearchFwd,                      // 0x80000017
        /// <summary>
        /// Rec includes Playing, so a Playing test is also true while recording.
        /// </summary>
        Rec         = Present | Loaded | Winded | Playing | Recording,    // 0x0000002F
        CueFwd      = Present | Loaded | Winded | Cueing,       // 0x00000087
        CueRev      = Reverse | CueFwd,                         // 0x80000087
        /// <summary>
        /// Range marks playback limited to a range on top of PlayFwd.
        /// </summary>
        PlayRange   = Range | PlayFwd,                          // 0x4000000F

        // Spellings used by several parts.
        Seeking     = Searching,
        Judder      = Dropped,
        // Playing forward under the transport (PlayRange is the same limited to a range).
        Transport   = PlayFwd
    }
}
