/*
 * Describes one list element's change, nested child-list changes included; a default value leaves
 * both arrays null.
 */
namespace Braveren.TaltaNia
{
    public struct ListElementChangeInfo
    {
        public uint ElementId;
        public uint OldIndex;
        public uint NewIndex;
        public ListElementChangeType ChangeType;
        public ListElementChangeInfo[] ChildListChanges;
        public UInt32Vector[] ElementIdSubstitutions;
    }
}
