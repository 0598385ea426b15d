/*
 * Stores one opacity value for a title's background. The value stays null until its write-only
 * setter is called. OnIsInitialized is true only after that call, and whether the edit can run on
 * a title comes from OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundOpacityTitleCommand : CBaseTitleCommand, ISetBackgroundOpacityTitleCommand
{
    /// <summary>
    /// Null means not yet given; an opacity of 0.0 counts as given.
    /// </summary>
    protected double? _Opacity;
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
            return "\"Set Background Opacity\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background Opacity\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundOpacityTitleCommand));
    }
    public CSetBackgroundOpacityTitleCommand() : base()
    {
        this._Opacity = null;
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
        // No range is enforced here, so values such as 2.5 or -1.0 also read as ready.
        return this._Opacity != null;
    }

    public virtual double Opacity
    {
        set
        {
            this._Opacity = value;
        }
    }
}
