namespace Braveren.TaltaNia
{
    /// <summary>
    /// Role in which an operator is used.
    /// </summary>
    public enum OperatorUsage
    {
        Source,
        Filter,
        Transition,
        Transformer,
        Preset,
        Formatter,
        Single,
        Multi
    }
}
