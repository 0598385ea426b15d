/*
 * Groups an ITAUTest can report; NONE is the last value, ten, not zero.
 */
namespace SYTALOR
{
    public enum TAUTestGroup
    {
        Infrastructure,
        MovieEditing,
        DiscAuthoring,
        Export,
        SMART,
        Montage,
        Soundstage,
        ContentAnalysis,
        Source,
        Pixie,
        NONE
    }
}
