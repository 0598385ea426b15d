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
        SubProp,
        Distribute,
        // A 64-bit integer value, and a native handle (never kept in presets).
        Int64,
        Handle,

        // Spellings used by several parts.
        Bool = Boolean,
        ByteArray = Binary,
        Int = Int32,
        INT = Int32,
        Integer = Int32,
        INTEGER = Int32,
        Float = Double,
        Real = Double,
        DOUBLE = Double,
        STRING = String,

        // Names some mask and media editors give to the kind their values are: a path as bytes,
        // nested operator properties, a zoom as double, a stroke name, int flags and counts.
        AIntType = Binary,
        Bytes_Ptr = SubProp,
        GENERICINTERPOLATED = SubProp,
        PIXELS = Double,
        StrokeWord = String,
        TYPE_INT64 = Int32,
        Time = Int32
    }
}
