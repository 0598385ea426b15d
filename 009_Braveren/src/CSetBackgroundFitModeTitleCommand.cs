/*
 * Stores the fit mode for a title's background. The mode stays null until its write-only setter is
 * called. OnIsInitialized is true only after the setter has been called, and whether the edit can
 * run on a title comes from OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundFitModeTitleCommand : CBaseTitleCommand, ISetBackgroundFitModeTitleCommand
{
    /// <summary>
    /// Nullable, so an enum value that converts to 0 still counts as chosen, whereas a setter that
    /// was never called leaves it null.
    /// </summary>
    protected BackgroundFitModeTypes? _BackgroundFitModeType;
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
            return "\"Set Background Fit Mode\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background Fit Mode\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundFitModeTitleCommand));
    }
    public CSetBackgroundFitModeTitleCommand() : base()
    {
        this._BackgroundFitModeType = null;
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
        // Any enum value is accepted here, including one that is not a named member.
        return this._BackgroundFitModeType != null;
    }

    public virtual BackgroundFitModeTypes BackgroundFitModeType
    {
        set
        {
            this._BackgroundFitModeType = value;
        }
    }
}
