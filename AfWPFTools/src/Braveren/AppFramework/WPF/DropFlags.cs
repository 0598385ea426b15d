using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What a drop target accepts (AllowDropFlags) and what a drop does (the handlers' answer).
    /// Some flags are named twice by the callers: each such name stands for one flag.
    /// </summary>
    [Flags]
    public enum DropFlags
    {
        None = 0x0,
        DragOver = 0x1,
        Copy = 0x2,
        Move = 0x4,
        Replace = 0x8,
        Reject = 0x10,
        Before = 0x20,
        After = 0x40,
        Above = 0x80,
        Below = 0x100,
        Onto = 0x200,
        DropAtFind = 0x400,
        DropAtIndex = 0x800,
        ClientArea = 0x1000,
        OutsideDrop = 0x2000,
        Reorder = 0x4000,
        MakeRoot = 0x8000,
        ReplaceMenu = 0x10000,
        BackgroundImage = 0x20000,
        IsData1 = 0x40000,
        Media = 0x80000,
        Files = 0x100000,
        DbObjectList = 0x200000,
        DropDataObject = 0x400000,
        DropBins = 0x800000,
        DropSelectionSets = 0x1000000,
        DropMgtElementsAndBins = 0x2000000,
        Drop3DTemplate = 0x4000000,
        CustomBinDrop = 0x8000000,
        MediaBinDrop = 0x10000000,
        CLIP = 0x20000000,
        AnyWithContainer = 0x40000000,
        BeforeItem = Before,
        DropBefore = Before,
        DropAfter = After,
        DropAbove = Above,
        DropHoverTop = Above,
        DropBelow = Below,
        DropHoverBottom = Below,
        DropMedia = Media,
        FileDrop = Files,
        AllowReorder = Reorder
    }
}
