/*
 * Carries the UID of a chapter marker, a target time and a snap range in frames, all set through
 * write-only properties. The command is initialized only when both the UID and an assigned time
 * are present.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Moves one chapter marker of the sequence to Position, snapping within SnapFrames frames.
/// </summary>
[Serializable]
internal class MoveChapterMarkerCommand : BaseSequenceCommand, IMoveChapterMarkerCommand
{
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
        get { return ("\"Move Chapter Marker\""); }
    }

    public override string Description
    {
        get { return ("\"Move Chapter Marker\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IMoveChapterMarkerCommand);
    }

    protected uint? _chapterUID;
    /// <summary>
    /// Starts as MTime.Unassigned so OnIsInitialized can tell whether Position was ever set.
    /// </summary>
    protected MTime _position = MTime.Unassigned;
    /// <summary>
    /// Not checked by OnIsInitialized, so it stays 0 unless a caller sets it.
    /// </summary>
    protected int _snapFrames;

    public virtual uint ChapterUID
    {
        set { _chapterUID = value; }
    }

    public virtual MTime Position
    {
        set { _position = value; }
    }

    public virtual int SnapFrames
    {
        set { _snapFrames = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _chapterUID != null && _position.IsAssigned;
    }
}
