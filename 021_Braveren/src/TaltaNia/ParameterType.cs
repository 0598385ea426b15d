namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// Value kind for generic operator parameters; SubProp nests a property set.
    /// </summary>
    [Serializable]
    public enum ParameterType
    {
        Unknown = 0,
        Boolean,
        Byte,
        Int32,
        Double,
        Enumeration,
        String,
        Binary,
        SubProp
    }
}
