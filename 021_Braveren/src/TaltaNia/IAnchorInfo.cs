/*
 * Read-only view of one DVD project anchor, as listed by IDVDProject.AnchorList_GetInfo: its type,
 * UID, position and selection, the linked UID and name, and menu-sequence indices.
 */
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Information about an anchor in a DVD project.
    /// </summary>
    public interface IAnchorInfo
    {
        eAnchorType AnchorType { get; }

        uint AnchorUID { get; }

        uint LinkUID { get; }

        string LinkName { get; }

        MTime Position { get; }

        bool IsSelected { get; }

        string Label { get; }

        uint MenuSequenceIndex { get; }

        bool MultipleMenuSequences { get; }

        uint ReturnMenuIndex { get; }

        uint ReturnMenuSequenceIndex { get; }
    }
}
