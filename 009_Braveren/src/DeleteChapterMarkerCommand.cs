/*
 * A sequence command carrying the UIDs of the chapter markers to delete. It reports no progress,
 * is not a sub-command and does not protect the document version. It counts as initialized only
 * once a non-empty list of UIDs has been set.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Deletes the chapter markers with the given UIDs from the sequence.
/// </summary>
[Serializable]
internal class DeleteChapterMarkerCommand : BaseSequenceCommand, IDeleteChapterMarkerCommand
{
    public override bool ProvidesProgress
    {
        // U1 marshals each of these bools as a single byte for native callers.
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
        // Name and Description return the same text, double quotes included.
        get { return ("\"Delete Chapter Marker\""); }
    }

    public override string Description
    {
        get { return ("\"Delete Chapter Marker\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(IDeleteChapterMarkerCommand);
    }

    /// <summary>
    /// Null until ChapterUIDs is set.
    /// </summary>
    protected IList<uint> _chapterUIDs;

    /// <summary>
    /// Write-only; it stores the list reference it is given, so later changes to that list are seen
    /// here.
    /// </summary>
    public virtual IList<uint> ChapterUIDs
    {
        set { _chapterUIDs = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // A null or empty list leaves the command uninitialized.
        return _chapterUIDs != null && _chapterUIDs.Count > 0;
    }
}
