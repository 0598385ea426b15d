using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A titler parameter with limits and its keyframes; ConstValue applies only when there are no
    /// keyframes.
    /// </summary>
    public class TitlerKeyframeParamter
    {
        public string        Name;               //Parameter Name
        public int           ID;                 //ParameterID to distinguish the types
        public TitlerValueType        ValueType;          //the typeof the parameter values (Points, intergers, doubles , bool, strings)
        public TitlerValue            ConstValue;         //Parameter value is applicable if no keyframes exist on this parameter
        public bool          IsKeyframeEnabled;  //False if keyframes are added to this parameter
        public TitlerValue            DefaultValue;       //Default value of this parameter
        public TitlerValue            MinValue;           //Min Value in case of interger or doubles
        public TitlerValue            MaxValue;           //Max Value incase of intergers and doubles
        public TitlerValue            StepValue;          //Step value in case of intergers or doubles

        /// <summary>
        /// Starts empty, never null.
        /// </summary>
        public List<TitlerKeyframe> KeyframeCollection = new List<TitlerKeyframe>();     //holds the key frames if exists
    }
}
