/*
 * Holds a linear-gradient brush value for setting a title's background to a gradient. The value is
 * filled through a write-only setter. OnIsInitialized is true only while a non-null gradient is
 * held, and whether the edit can run on a title is answered by OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundWithGradientTitleCommand : CBaseTitleCommand, ISetBackgroundWithGradientTitleCommand
{
    /// <summary>
    /// Reference field; assigning null again makes the command unready.
    /// </summary>
    protected ILinearGradientBrushParameterValue _Gradient;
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
            return "\"Set Background With Gradient\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background With Gradient\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundWithGradientTitleCommand));
    }
    public CSetBackgroundWithGradientTitleCommand() : base()
    {
        this._Gradient = null;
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
        // implementing type is not used. The content of the gradient, such as its stop count, is
        // not inspected.
        if ((object)this._Gradient == null) { ret = false; } else { ret = true; }
        return ret;
    }

    public virtual ILinearGradientBrushParameterValue Gradient
    {
        set
        {
            this._Gradient = value;
        }
    }
}
