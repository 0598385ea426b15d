namespace CrtImplementationDetails
{
    /// <summary>
    /// How far a stage of the C++ module's start-up or shutdown has come.
    /// </summary>
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished,
    }
}
