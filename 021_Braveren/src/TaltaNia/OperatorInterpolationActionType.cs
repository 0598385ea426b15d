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
        CopyFont,
        // Adds a keyframe at the time, or removes the one there.
        Toggle,
        // Sets the value at the key's time and adjusts the neighbouring key.
        SetValueForKeyframeAndAdjustNeighbour,

        // Spellings used by several parts.
        None = none,
        Add = AddKeyframe,
        Remove = RemoveKeyframe,
        Delete = RemoveKeyframe,
        DeleteKeyframe = RemoveKeyframe,
        ModifyKeyframe = MofifyKeyframe,
        Change = MofifyKeyframe,
        SetKeyframe = InsertKeyFrame,
        SetKeyframeTo = InsertKeyFrame,
        ChangeKeyframeTimeInterpolation = MofifyKeyframe,
        SetKey = InsertKeyFrame,
        Key = InsertKeyFrame,
        Keyframe = InsertKeyFrame,
        Set = SetValue,
        DeleteAllKeyframes = RemoveAllKeyframe
    }
}
