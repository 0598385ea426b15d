/*
 * A serializable sequence command that carries a point and the track index of a selected
 * split-screen shape. The point is write-only, while the track index can be read and written and
 * starts at -1. Its command flags are all false and it names ISplitGraphSelectCommand as its
 * public type.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SplitGraphSelectCommand : BaseSplitGraphCommand, ISplitGraphSelectCommand
{
    /// <summary>
    /// Null until Point is set.
    /// </summary>
    private TGPoint _point;
    /// <summary>
    /// Signed, unlike the uint track indexes taken by the base class helpers; it holds -1 until a
    /// caller stores a value.
    /// </summary>
    private int _selectedSplitShapeTrackIndex = -1;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return false;
        }
    }

    public override string Name
    {
        get
        {
            return "\"\"";
        }
    }

    public override string Description
    {
        get
        {
            return "\"\"";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ISplitGraphSelectCommand);
    }

    public virtual TGPoint Point
    {
        set
        {
            _point = value;
        }
    }

    public virtual int SelectedSplitShapeTrackIndex
    {
        get
        {
            return _selectedSplitShapeTrackIndex;
        }
        set
        {
            _selectedSplitShapeTrackIndex = value;
        }
    }
}
