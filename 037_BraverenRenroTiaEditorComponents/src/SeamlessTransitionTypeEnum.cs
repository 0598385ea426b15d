namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The kinds of seamless transition: the two pictures A and B expand from or compact to the
    /// centre along an axis, turn while doing so, or push one another up or down.
    /// </summary>
    public enum SeamlessTransitionTypeEnum
    {
        ExpandHorizontal,
        CompactHorizontal,
        ExpandVertical,
        CompactVertical,
        ExpandRotate,
        CompactRotate,
        PushUp,
        PushDown,
    }
}
