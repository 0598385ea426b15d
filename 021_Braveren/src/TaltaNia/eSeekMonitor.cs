/*
 * Seek modes take values 0 to 10 in the low bits; SM_SeekAudio is 0x10000, clear of them, so
 * OR-ing it with a mode keeps both readable.
 */
using System;

namespace Braveren.TaltaNia
{
    [Flags]
    public enum eSeekMonitor
    {
        SM_Default = 0,
        SM_NoSeek = 0x1,
        SM_LastMode = 0x2,
        SM_Trim = 0x3,
        SM_LeftTrim = 0x4,
        SM_RightTrim = 0x5,
        SM_TrimAdjust = 0x6,
        SM_Selection = 0x7,
        SM_SelectionEnd = 0x8,
        SM_Move = 0x9,
        SM_MoveExact = 0xA,
        SM_SeekAudio = 0x10000,

        // Spellings used by several parts.
        Timeline = SM_Default,
        Off = SM_NoSeek
    }
}
