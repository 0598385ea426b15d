namespace Braveren.AppFramework.InterOp
{
    /// <summary>
    /// The kinds of drive that Win32Import.GetDriveType tells.
    /// </summary>
    public enum DriveType : uint
    {
        Unknown = 0,
        NoRootDirectory = 1,
        Removable = 2,
        Fixed = 3,
        Remote = 4,
        CDRom = 5,
        RamDisk = 6,
    }
}
