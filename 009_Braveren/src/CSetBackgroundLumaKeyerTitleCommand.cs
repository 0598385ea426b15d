/*
 * Stores a flag saying whether a title's background uses a luma keyer. The flag stays null until
 * its write-only setter is called. OnIsInitialized is true only after that call, and whether the
 * edit can run on a title is decided by OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundLumaKeyerTitleCommand : CBaseTitleCommand, ISetBackgroundLumaKeyerTitleCommand
{
    /// <summary>
    /// Nullable so that an explicit false can be told apart from never set.
    /// </summary>
    protected bool? _UseLumaKeyer;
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
            return "\"Set Background Luma Keyer\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background Luma Keyer\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundLumaKeyerTitleCommand));
    }
    public CSetBackgroundLumaKeyerTitleCommand() : base()
    {
        this._UseLumaKeyer = null;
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
        // Setting UseLumaKeyer to false leaves the field non-null, so the command still reads as
        // ready.
        return this._UseLumaKeyer != null;
    }

    public virtual bool UseLumaKeyer
    {
        // U1 marshals the incoming bool as one byte when it comes from native code.
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            this._UseLumaKeyer = value;
        }
    }
}
