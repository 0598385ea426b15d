/*
 * Collects a media path, a pixel width and height, an opacity and one or more insert infos for
 * setting a title's background to a media file. Values arrive through write-only properties, and
 * the AddInsertInfo overloads take record and scene insert infos into one list. OnIsInitialized
 * needs the path, both sizes and at least one insert info. Opacity is stored but is not part of
 * that test. Whether the edit can run on a title comes from OnDoEditTitle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundWithMediaTitleCommand : CBaseTitleCommand, ISetBackgroundWithMediaTitleCommand
{
    /// <summary>
    /// Null means never set; an empty string is non-null and counts as set.
    /// </summary>
    protected string _MediaPath;
    protected int? _PixelWidth;
    protected int? _PixelHeight;
    protected double? _Opacity;
    /// <summary>
    /// Created in the constructor, so the list is never null once an instance exists.
    /// </summary>
    private List<object> _insertInfos;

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
            return "\"Set Background With Media\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background With Media\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundWithMediaTitleCommand));
    }
    public CSetBackgroundWithMediaTitleCommand() : base()
    {
        this._MediaPath = null;
        this._PixelWidth = null;
        this._PixelHeight = null;
        this._Opacity = null;
        this._insertInfos = new List<object>();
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
        // Example: a path, width 1920, height 1080 and one scene insert info give true even if
        // Opacity was never set. With zero insert infos the result is false.
        if (this._MediaPath != null && this._PixelWidth != null && this._PixelHeight != null && 0 < this._insertInfos.Count) { ret = true; } else { ret = false; }
        return ret;
    }

    public virtual string MediaPath
    {
        set
        {
            this._MediaPath = value;
        }
    }
    public virtual int PixelWidth
    {
        set
        {
            this._PixelWidth = value;
        }
    }
    public virtual int PixelHeight
    {
        set
        {
            this._PixelHeight = value;
        }
    }
    public virtual double Opacity
    {
        set
        {
            this._Opacity = value;
        }
    }

    public virtual bool AddInsertInfo(RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        // Appends without checks and always returns true; repeated infos are kept.
        return true;
    }

    public virtual bool AddInsertInfo(SceneInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }
}
