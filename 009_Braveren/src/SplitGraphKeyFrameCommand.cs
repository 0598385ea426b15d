/*
 * A serializable sequence command that carries the parameters of one key-frame operation on a
 * split-screen shape: the selected shape index, the operator, and the drag, move-offset and copy
 * times, each set through a write-only property. The constructor marks all but the copy time as
 * unset (index -1, operator None, times Unassigned). It names ISplitGraphKeyFrameCommand as its
 * public type.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SplitGraphKeyFrameCommand : BaseSplitGraphCommand, ISplitGraphKeyFrameCommand
{
    private int _selectedGraphIndex;
    private SplitGraphKeyFrameOperator _keyFrameOperator;
    private MTime _dragKeyFrameTime;
    /// <summary>
    /// Set through KeyFrameMoveOffsetTime, whose name differs from this field's.
    /// </summary>
    private MTime _moveOffsetTime;
    private MTime _copyKeyFrameTime;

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
        return typeof(ISplitGraphKeyFrameCommand);
    }

    /// <summary>
    /// CopyKeyFrameTime is not set here, so until a caller sets it, it keeps MTime's default value
    /// rather than MTime.Unassigned.
    /// </summary>
    public SplitGraphKeyFrameCommand()
    {
        _selectedGraphIndex = -1;
        _keyFrameOperator = SplitGraphKeyFrameOperator.None;
        _dragKeyFrameTime = MTime.Unassigned;
        _moveOffsetTime = MTime.Unassigned;
    }

    public virtual int SelectedGraphIndex
    {
        set
        {
            _selectedGraphIndex = value;
        }
    }

    public virtual SplitGraphKeyFrameOperator KeyFrameOperator
    {
        set
        {
            _keyFrameOperator = value;
        }
    }

    public virtual MTime DragKeyFrameTime
    {
        set
        {
            _dragKeyFrameTime = value;
        }
    }

    public virtual MTime KeyFrameMoveOffsetTime
    {
        set
        {
            _moveOffsetTime = value;
        }
    }

    public virtual MTime CopyKeyFrameTime
    {
        set
        {
            _copyKeyFrameTime = value;
        }
    }
}
