namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// Values are implicit, so their order must not change if they are stored.
    /// </summary>
    [Serializable]
    public enum OperatorInterpolationActionType
    {
        none = 0,
        AddKeyframe,
        RemoveKeyframe,
        MofifyKeyframe,
        SetConstantValue,
        InsertKeyFrame,
        SetValue,
        RemoveAllKeyframe,
        EnableKeyframe,
        DisableKeyframe,
        SetValueAndInterpolation,
        CopyFont
    }
}
