namespace Braveren.AppFramework
{
    /// <summary>
    /// The program's event that its start is done.
    /// </summary>
    public delegate void StudioLoaded(string Message);
}
