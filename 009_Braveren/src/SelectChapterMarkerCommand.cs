/*
 * Carries a list of chapter marker UIDs set through a write-only property. The command counts as
 * initialized once any list has been assigned, whether empty or not.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Selects the chapter markers with the given UIDs in the sequence; an empty list clears the selection.
/// </summary>
[Serializable]
internal class SelectChapterMarkerCommand : BaseSequenceCommand, ISelectChapterMarkerCommand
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
        get { return ("\"Select Chapter Marker\""); }
    }

    public override string Description
    {
        get { return ("\"Select Chapter Marker\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(ISelectChapterMarkerCommand);
    }

    /// <summary>
    /// The setter stores the reference it is given and does not build a list of its own.
    /// </summary>
    protected IList<uint> _chapterUIDs;

    public virtual IList<uint> ChapterUIDs
    {
        set { _chapterUIDs = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Only null counts as unset; an empty list passes, and that empty list is what clears the
        // selection.
        return _chapterUIDs != null;
    }
}
