namespace Braveren.AppFramework
{
    /// <summary>
    /// Kinds of activity the statistics count.
    /// </summary>
    public enum ActivityType
    {
        All,
        User,
        UserInput,
        Mouse,
        Moving,
        ObjectLoad,
        OtherActivity,
    }
}
