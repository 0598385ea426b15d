using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A single effect parameter with its constant value, keyframes and interpolation.
    /// </summary>
    public interface IParameter
    {
        int ID 
        {
            get;
        }

        string name
        {
            get;
        }

        ParameterType ValueType
        {
            get;
        }
        
        // Supported interpolation types for this module. This does
        // not include the simple/default parameter.
        InterpolationTypes SupportedInterpolationTypes
        {
            get;
        }

        /// <summary>
        /// Checked together with KeyframesEnabled to tell whether the constant value or the
        /// keyframes apply.
        /// </summary>
        IList<Keyframe>     Keyframes 
        {
            get;
        }

        GroupParameter[] GroupParameter
        {
            get;
            set;
        }

        bool KeyframesEnabled
        {
            get;
        }

        bool EaseInOutEnabled
        {
            get;
        }

        //True if user is allowed to turn on/off parameter (Activated/deactivated)
        bool CanDeactivate
        {
            get;
        }

        bool IsActivated
        {
            get;
        }

        ParameterValue InterpolatedValue(MTime position);

        ParameterValue GetDefaultParameterValue();

        /// <summary>
        /// Returns samples values taken at start, start+step and so on.
        /// </summary>
        double[] InterpolatedValues(MTime start, MTime step, int samples);

        bool Writable
        {
            get;
        }

        /// <summary>
        /// 设置constant的parameter value
        /// </summary>
        bool SetConstantValue(ParameterValue pv);

        /// <summary>
        /// from and to are valid only when this returns true.
        /// </summary>
        bool DeterminePathRange(int pathId, out double from, out double to);
    }
}
