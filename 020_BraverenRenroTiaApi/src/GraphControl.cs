namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Max (3) counts the real operations and can bound arrays or loops; keep it last when adding
    /// values.
    /// </summary>
    public enum GraphControl
    {
        Add = 0,
        Move = 1,
        Delete = 2,
        Max = 3,
    }
}
