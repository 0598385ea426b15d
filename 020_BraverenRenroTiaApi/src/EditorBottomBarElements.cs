/*
 * Bit flags that an editor combines to choose its bottom bar controls. Each basic member owns one
 * bit, from 0x1 to 0x2000000, so any set of them can be ORed together and tested with HasFlag.
 */
namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Flags naming the controls shown in an editor's bottom bar.
    /// </summary>
    [System.Flags]
    public enum EditorBottomBarElements
    {
        Advance = 0x1,
        AspectRatio = 0x2,
        Cancel = 0x4,
        FilenameLabel = 0x8,
        FullScreen = 0x10,
        FullScreenSplit = 0x20,
        Info = 0x40,
        LibraryOpenedIndicator = 0x80,
        LinkedToolTip = 0x100,
        MagnifyMinusControl = 0x200,
        MagnifyPlusControl = 0x400,
        MediaEditorDefault = 0x800,
        Navigator = 0x1000,
        Ok = 0x2000,
        PanZoom = 0x4000,
        Preview = 0x8000,
        RotateLeft = 0x10000,
        RotateRightControl = 0x20000,
        SaveAs = 0x40000,
        SaveVariationButton = 0x80000,
        ShowLibraryButton = 0x100000,
        SmartTabs = 0x200000,
        Split = 0x400000,
        ViewModeCluster = 0x800000,
        Zoom = 0x1000000,
        ZoomCombo = 0x2000000,
        /// <summary>
        /// A ready-made pair: Cancel (0x4) plus Ok (0x2000) gives 0x2004.
        /// </summary>
        CancelOk = Cancel | Ok,
        /// <summary>
        /// These aliases carry the same values as Ok, RotateLeft and RotateRightControl, so a value
        /// read back cannot tell which of the two names was used.
        /// </summary>
        OK = Ok,
        RotateLeftControl = RotateLeft,
        RotateRigth = RotateRightControl,
    }
}
