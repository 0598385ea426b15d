/*
 * Serializable keyframe request: the action type, the parameter by number or name, and a key with
 * its modified form.
 */
namespace Braveren.TaltaNia
{
    using System;

    [Serializable]
    public struct OperatorInterpolationAction
    {
        public OperatorInterpolationActionType type;
        public int ParameterID;
        public String ParameterStringID;
        public Boolean UseCopyedFontID;
        public Keyframe key;
        public Keyframe ModifiedKey;
    }
}
