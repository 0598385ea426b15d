namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// Parameter-wide actions, as distinct from the single-keyframe actions in
    /// OperatorInterpolationActionType.
    /// </summary>
    [Serializable]
    public enum OperatorParameterAction
    {
        none = 0,
        ResetToDefault = 1,
        Smooth,
        Activate,
        Deactivate,
        EnableKeyframes,
        DisableKeyframes,
        EnableEaseInOut,
        DisableEaseInOut,
        SetLockTime,
        SetCurTime,
        ResetLockTime,
        // Links the parameter with the ganged ones, so a change moves them together.
        Gang,
        // A smart parameter command's action until one is set.
        Disable,
        // Starts the parameters' keyframes over (the volume reset).
        InitAllKeyframes,
        // Sets the parameters' values.
        SetValue,

        // Spellings used by several parts.
        None = none,
        // The selective colour editor's two parameter lists: keyframes turned on (at a position)
        // and turned off.
        tkPresetParameterSet = EnableKeyframes,
        tkEnabledParameterSet = DisableKeyframes
    }
}
