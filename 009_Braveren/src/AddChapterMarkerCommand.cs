/*
 * Describes a sequence command that adds a named chapter marker at a time position; it reports no
 * progress, is never a sub-command and leaves the document version unprotected.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Adds a named chapter marker to the sequence at Position.
/// </summary>
[Serializable]
internal class AddChapterMarkerCommand : BaseSequenceCommand, IAddChapterMarkerCommand
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    /// <summary>
    /// Fixed false, unlike the effect-list commands, whose SubCommand can be set.
    /// </summary>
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
        get { return ("\"Add Chapter Marker\""); }
    }

    public override string Description
    {
        get { return ("\"Add Chapter Marker\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IAddChapterMarkerCommand);
    }

    /// <summary>
    /// Starts unassigned, so the command is not ready until Position is set.
    /// </summary>
    protected MTime _position = MTime.Unassigned;
    /// <summary>
    /// Not checked by OnIsInitialized, so the command can be ready with no name set.
    /// </summary>
    protected string _chapterName;

    public virtual MTime Position
    {
        set { _position = value; }
    }

    public virtual string ChapterName
    {
        set { _chapterName = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Only the position decides readiness: a command given a name but no Position reports not
        // initialized.
        return _position.IsAssigned;
    }
}
