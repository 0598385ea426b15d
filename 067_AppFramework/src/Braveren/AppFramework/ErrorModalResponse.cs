namespace Braveren.AppFramework
{
    /// <summary>
    /// The answer to a modal error.
    /// </summary>
    public enum ErrorModalResponse
    {
        None,
        Ok,
        Cancel,
        Yes,
        No,
        Continue,
    }
}
