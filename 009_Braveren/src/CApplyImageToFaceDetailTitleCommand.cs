/*
 * Collects the settings for an edit that applies an image to a face detail on a title: an object
 * id, a media path, a pixel width and height, a fill spread type, and one or more insert infos.
 * Callers fill these through write-only properties and the AddInsertInfo overloads.
 * OnIsInitialized then reports the command ready only when the id, path, both sizes and at least
 * one insert info are present. The fill spread type is stored but plays no part in that readiness
 * test, and whether the edit can run on a title comes from OnDoEditTitle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using System.Collections.Generic;

[Serializable]
internal unsafe partial class CApplyImageToFaceDetailTitleCommand : CBaseTitleCommand, IApplyImageToFaceDetailTitleCommand
{
    /// <summary>
    /// Each value is nullable so that null means never set; a set value of 0 still counts as
    /// present.
    /// </summary>
    protected int? _ObjectId;
    protected string _MediaPath;
    protected int? _PixelWidth;
    protected int? _PixelHeight;
    protected FillSpreadTypes? _FillSpreadType;
    /// <summary>
    /// Record and scene insert infos share this list as object, kept in the order added, with
    /// duplicates kept.
    /// </summary>
    private List<object> _insertInfos = new List<object>();
    public override bool ProvidesProgress
    {
        // U1 marshals the bool as one byte when it crosses to native code.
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
            // The returned text includes the double-quote characters themselves.
            return "\"Apply Image To Face Detail\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Apply Image To Face Detail\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(IApplyImageToFaceDetailTitleCommand));
    }
    public CApplyImageToFaceDetailTitleCommand() : base()
    {
        this._ObjectId = null;
        this._MediaPath = null;
        this._PixelWidth = null;
        this._PixelHeight = null;
        this._FillSpreadType = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
    {
        // The answer is whatever OnDoEditTitle returns for the same title pointer.
        return this.OnDoEditTitle(iTitle);
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        bool ret;
        // Example: id 5, a path, width 640 and height 480 are set but no insert info was added, so
        // Count is 0 and the result is false.
        if (_ObjectId != null && _MediaPath != null && _PixelWidth != null && _PixelHeight != null && 0 < _insertInfos.Count) { ret = true; } else { ret = false; }
        return ret;
    }

    public virtual int ObjectId
    {
        set
        {
            this._ObjectId = value;
        }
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
    public virtual FillSpreadTypes FillSpreadType
    {
        set
        {
            this._FillSpreadType = value;
        }
    }

    public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        // The result is always true; the list has no size limit.
        return true;
    }

    public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.SceneInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }
}
