/*
 * Holds a look id and a file name for a save-look edit on a title. Both values begin as null and
 * are filled through write-only setters. OnIsInitialized reports the command ready only once both
 * have been given. The question of whether it can run on a title is answered by OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSaveLookTitleCommand : CBaseTitleCommand, ISaveLookTitleCommand
{
    /// <summary>
    /// Nullable, so a LookId of 0 counts as set and only a setter that was never called blocks
    /// readiness.
    /// </summary>
    protected int? _LookId;
    protected string _FileName;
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
            return "\"Save Look\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Save Look\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISaveLookTitleCommand));
    }
    public CSaveLookTitleCommand() : base()
    {
        this._LookId = null;
        this._FileName = null;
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
        // An empty FileName string is non-null and passes; only a name that was never set makes
        // this false.
        if (this._LookId != null && this._FileName != null) { ret = true; } else { ret = false; }
        return ret;
    }

    public virtual int LookId
    {
        set
        {
            this._LookId = value;
        }
    }
    public virtual string FileName
    {
        set
        {
            this._FileName = value;
        }
    }
}
