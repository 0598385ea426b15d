/*
 * Bit flags that describe what a control lets the user drag and how. They are meant to be combined
 * with |.
 */
using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What may be dragged from a control, and how.
    /// </summary>
    [Flags]
    public enum DragFlags
    {
        None = 0,
        Allow = 0x1,
        AllowInsert = 0x2,
        AllowSelfDrop = 0x4,
        AnimateDropTarget = 0x8,
        Copy = 0x10,
        Move = 0x20,
        Ctrl = 0x40,
        DragAtFind = 0x80,
        HoldAndManipulate = 0x100,
        HorizontalOnly = 0x200,
        LockHorizontalMovement = 0x400,
        SelectionTag = 0x800,
        AssetList = 0x1000,
        AssetPathList = 0x2000,
        CollectionList = 0x4000,
        /// <summary>
        /// DragCopy is another name for Copy. Any is Allow | Copy | Move, which is 0x31.
        /// </summary>
        DragCopy = Copy,
        Any = Allow | Copy | Move
    }
}
