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
        Multi,

        // The usage codes of the operator descriptions (009 CXMLOperatorTypeDescription), combined as flags.
        SOT_Transition = Transition,
        SOT_Operator = 0x10,
        SOT_Generator = 0x20,
        SOT_Shared = 0x80,
        All = SOT_Operator | SOT_Generator | SOT_Transition,
        AllAnimate = All | 0x100
    }
}
