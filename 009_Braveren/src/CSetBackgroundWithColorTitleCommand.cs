/*
 * Holds a solid-colour brush value and a time for setting a title's background to a colour. Both
 * are filled through write-only setters. OnIsInitialized depends on the colour alone, so the
 * command is ready once a non-null colour is given, whether or not a time was set. Whether it can
 * run on a title comes from OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundWithColorTitleCommand : CBaseTitleCommand, ISetBackgroundWithColorTitleCommand
{
    /// <summary>
    /// Reference field; setting it back to null makes the command unready again.
    /// </summary>
    protected ISolidColorBrushParameterValue _Color;
    /// <summary>
    /// Optional: left null when never set, and readiness does not look at it.
    /// </summary>
    protected double? _Time;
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
            return "\"Set Background With Color\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background With Color\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundWithColorTitleCommand));
    }
    public CSetBackgroundWithColorTitleCommand() : base()
    {
        this._Color = null;
        this._Time = null;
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
        // Casting to object makes this a plain reference comparison, so any == operator on the
        // implementing type is not used.
        if ((object)this._Color == null) { ret = false; } else { ret = true; }
        return ret;
    }

    public virtual ISolidColorBrushParameterValue Color
    {
        set
        {
            this._Color = value;
        }
    }
    public virtual double Time
    {
        set
        {
            this._Time = value;
        }
    }
}
