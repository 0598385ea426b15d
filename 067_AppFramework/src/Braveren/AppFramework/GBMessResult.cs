namespace Braveren.AppFramework
{
    /// <summary>
    /// Receives the time a GBMess measured, under the name it was given.
    /// </summary>
    public delegate void GBMessResult(string name, double milliseconds);
}
