/*
 * A command object carrying a chapter marker's UID and its new name and description, all filled
 * through write-only setters. It counts as initialized once the UID is set, whatever the text
 * fields hold.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Sets the name and description of one chapter marker of the sequence.
/// </summary>
[Serializable]
internal class MotifyChapterMarkerNameCommand : BaseSequenceCommand, IMotifyChapterMarkerNameCommand
{
    /// <summary>
    /// Like the next two flags, this is fixed to false: no progress report, not a sub-command, no
    /// document version protection.
    /// </summary>
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return ("\"Modify Chapter Marker Name\""); }
    }

    public override string Description
    {
        get { return ("\"Modify Chapter Marker Name\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IMotifyChapterMarkerNameCommand);
    }

    protected uint? _chapterUID;
    /// <summary>
    /// Name and description may stay null; OnIsInitialized checks only _chapterUID.
    /// </summary>
    protected string _chapterName;
    protected string _chapterDescription;

    public virtual uint ChapterUID
    {
        set { _chapterUID = value; }
    }

    public virtual string ChapterName
    {
        set { _chapterName = value; }
    }

    public virtual string ChapterDescription
    {
        set { _chapterDescription = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _chapterUID != null;
    }
}
