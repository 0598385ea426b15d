namespace Braveren.AppFramework
{
    /// <summary>
    /// The kind of a reported error entry.
    /// </summary>
    public enum ErrorType
    {
        Info,
        Warning,
        Error,
        FatalError,
        Log,
    }
}
