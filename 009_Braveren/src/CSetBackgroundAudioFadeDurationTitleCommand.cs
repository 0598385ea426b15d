/*
 * Stores one fade duration for a background-audio edit on a title. The duration stays null until
 * its write-only setter is called. OnIsInitialized is true only after that call, and whether the
 * edit can run on a title comes from OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundAudioFadeDurationTitleCommand : CBaseTitleCommand, ISetBackgroundAudioFadeDurationTitleCommand
{
    /// <summary>
    /// Null means not yet given; a value of 0.0 counts as given.
    /// </summary>
    protected double? _Duration;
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
            return "\"Set Background Audio Fade Duration\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background Audio Fade Duration\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundAudioFadeDurationTitleCommand));
    }
    public CSetBackgroundAudioFadeDurationTitleCommand() : base()
    {
        this._Duration = null;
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
        // No range check is made: a negative or NaN duration is still non-null and reads as ready.
        return this._Duration != null;
    }

    public virtual double Duration
    {
        set
        {
            this._Duration = value;
        }
    }
}
