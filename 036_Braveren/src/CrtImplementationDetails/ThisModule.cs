namespace CrtImplementationDetails
{
    /// <summary>
    /// Marks the module of this assembly for resolving method tokens.
    /// </summary>
    internal class ThisModule
    {
    }
}
