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

        // Spellings used by several parts (see DECISIONS.md of the engine core).
        None = none
    }
}
