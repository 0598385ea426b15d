namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Max (3) counts the real operations and can bound arrays or loops; keep it last when adding
    /// values.
    /// </summary>
    public enum GraphControl
    {
        /// <summary>
        /// The graph changed with no node added, moved or deleted; outside the count.
        /// </summary>
        NoModify = -1,
        Add = 0,
        Move = 1,
        Delete = 2,
        Max = 3,
    }
}
