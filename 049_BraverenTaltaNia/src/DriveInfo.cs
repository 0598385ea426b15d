/*
 * Declares a value type describing the media in a drive, such as sizes, free space and whether it
 * can be written or erased, plus the enumeration of media kinds it reports.
 */
using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Being a struct, a returned DriveMediaInfo is a copy, so changing its fields does not change
    /// the source it came from.
    /// </summary>
    public struct DriveMediaInfo
    {
        public UInt64       Size;
        public DriveMediaType  DriveType;
        public string       TypeName;
        public UInt64       Capacity;
        public UInt64       MarketingCapacity;
        public UInt64       FreeSpace;
        public bool         IsWritable;
        public bool         IsErasable;
    }

    public enum DriveMediaType
    {
        /// <summary>
        /// Zero is the default, so default(DriveMediaInfo).DriveType reads as Media_None; the later
        /// members count up implicitly, for example Media_Unknown = 1 and Media_CD_ROM = 2.
        /// </summary>
        Media_None = 0,
        Media_Unknown,
        Media_CD_ROM,
        Media_CD_R,
        Media_CD_RW,
        Media_DVD_ROM,
        Media_DVD_MINUS_R,
        Media_DVD_MINUS_RW,
        Media_DVD_MINUS_R_DL,
        Media_DVD_MINUS_RW_DL,
        Media_DVD_PLUS_R,
        Media_DVD_PLUS_RW,
        Media_DVD_PLUS_R_DL,
        Media_DVD_PLUS_RW_DL,
        Media_DVD_RAM,
        Media_HDDVD_ROM,
        Media_HDDVD_R,
        Media_HDDVD_RW,
        Media_HDDVD_R_DL,
        Media_HDDVD_RAM,
        Media_BD_ROM,
        Media_BD_R,
        Media_BD_RE,
        Media_SDCard
    }
}
