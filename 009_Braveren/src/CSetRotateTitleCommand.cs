/*
 * Holds an X and a Y rotation for a set-rotate edit on a title. Each value is filled through its
 * own write-only setter. OnIsInitialized requires both to be present, and whether the edit can run
 * on a title is answered by OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetRotateTitleCommand : CBaseTitleCommand, ISetRotateTitleCommand
{
    /// <summary>
    /// Nullable so that a rotation of 0.0 counts as set while a setter that was never called does
    /// not.
    /// </summary>
    protected double? _RotateX;
    protected double? _RotateY;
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
            return "\"Set Rotate\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Rotate\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetRotateTitleCommand));
    }
    public CSetRotateTitleCommand() : base()
    {
        this._RotateX = null;
        this._RotateY = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        // Returns OnDoEditTitle's result for the same title pointer.
        return OnDoEditTitle(iTitle);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        bool ret;
        // Both axes must be given: RotateX 45.0 alone leaves RotateY null and the result is false.
        // Setting RotateY to 0.0 as well makes it true.
        if (this._RotateX != null && this._RotateY != null) { ret = true; } else { ret = false; }
        return ret;
    }

    public virtual double RotateX
    {
        set
        {
            this._RotateX = value;
        }
    }
    public virtual double RotateY
    {
        set
        {
            this._RotateY = value;
        }
    }
}
