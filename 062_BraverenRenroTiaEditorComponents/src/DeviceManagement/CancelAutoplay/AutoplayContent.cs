/*
 * Bit flags describing the content that triggered AutoPlay; values may be combined with bitwise
 * OR, and no member equals zero.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    [Flags]
    public enum AutoplayContent
    {
        AutorunInf = 0x00000002,
        AudioCD = 0x00000004,
        DVDMovie = 0x00000008,
        BlankCD = 0x00000010,
        BlankDVD = 0x00000020,
        UnknownContent = 0x00000040,
        AutoPlayPictures = 0x00000080,
        AutoPlayMusics = 0x00000100,
        AutoPlayMovies = 0x00000200,
    }
}
