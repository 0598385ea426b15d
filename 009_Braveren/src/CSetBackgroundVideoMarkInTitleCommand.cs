/*
 * Stores one mark-in time for a title's background video. The time stays null until its write-only
 * setter is called. OnIsInitialized is true only after that call, and whether the edit can run on
 * a title comes from OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundVideoMarkInTitleCommand : CBaseTitleCommand, ISetBackgroundVideoMarkInTitleCommand
{
    /// <summary>
    /// Null means not yet given; a mark-in of 0.0 counts as given.
    /// </summary>
    protected double? _MarkIn;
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
            return "\"Set Background Video MarkIn\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background Video MarkIn\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundVideoMarkInTitleCommand));
    }
    public CSetBackgroundVideoMarkInTitleCommand() : base()
    {
        this._MarkIn = null;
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
        // Only presence is checked; the value is not compared with any clip length here.
        return this._MarkIn != null;
    }

    public virtual double MarkIn
    {
        set
        {
            this._MarkIn = value;
        }
    }
}
