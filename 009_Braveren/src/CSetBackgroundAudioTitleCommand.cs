/*
 * Collects a start time, an end time and one or more insert infos for a set-background-audio edit
 * on a title. The times are set through write-only properties. AddInsertInfo accepts id, record
 * and scene insert infos into one list. OnIsInitialized reports the command ready only when both
 * times are set and the list holds at least one entry, and whether it can run on a title is
 * answered by OnDoEditTitle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetBackgroundAudioTitleCommand : CBaseTitleCommand, ISetBackgroundAudioTitleCommand
{
    protected double? _StartTime;
    protected double? _EndTime;
    /// <summary>
    /// Id, record and scene infos share this list as object, kept in the order added, with
    /// duplicates kept.
    /// </summary>
    private List<object> _insertInfos = new List<object>();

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
            return "\"Set Background Audio\"";
        }
    }
    public override string Description
    {
        get
        {
            return "\"Set Background Audio\"";
        }
    }

    public override Type GetPublicType()
    {
        return (typeof(ISetBackgroundAudioTitleCommand));
    }
    public CSetBackgroundAudioTitleCommand() : base()
    {
        this._StartTime = null;
        this._EndTime = null;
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
        // The times are tested only for presence, not order: StartTime 10.0 with EndTime 2.0 and
        // one insert info still gives true.
        if (this._StartTime != null && this._EndTime != null && 0 < this._insertInfos.Count) { ret = true; } else { ret = false; }
        return ret;
    }

    public virtual double StartTime
    {
        set
        {
            this._StartTime = value;
        }
    }
    public virtual double EndTime
    {
        set
        {
            this._EndTime = value;
        }
    }

    /// <summary>
    /// All three overloads append and always return true.
    /// </summary>
    public virtual bool AddInsertInfo(IDInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    public virtual bool AddInsertInfo(RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }

    public virtual bool AddInsertInfo(SceneInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }
}
