namespace Braveren.TaltaNia
{
    /// <summary>
    /// Which identifier of a sequence node ISequence.GetNodeIdentifier returns.
    /// </summary>
    public enum IdentifierType
    {
    }
}
