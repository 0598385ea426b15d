using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A bag that wraps one value property together with the rows that go with it in a keyframed
    /// panel: the toggle that switches keyframing on and the toggle that activates the parameter.
    /// The derived classes add the children and record where each one stands.
    /// </summary>
    [Serializable]
    public class ExtendedParameterValuePropertyBase : ValuePropertyBag
    {
        /// <summary>The index of the wrapped value property among the children, or -1.</summary>
        protected int iValuePropertyIdx = -1;

        /// <summary>The index of the keyframe toggle among the children, or -1 when there is none.</summary>
        protected int iKeyframePropIdx = -1;

        /// <summary>The index of the activate toggle among the children, or -1 when there is none.</summary>
        protected int iActivatePropIdx = -1;

        public ExtendedParameterValuePropertyBase()
        {
        }

        /// <summary>The wrapped value property.</summary>
        public ValuePropertyBase ValueProperty
        {
            get { return Child(iValuePropertyIdx); }
        }

        /// <summary>The wrapped value property as a bag of sub values, or null when it is a single value.</summary>
        public ValuePropertyBag Value
        {
            get { return ValueProperty as ValuePropertyBag; }
        }

        public EnableKeyframesProperty EnableKeyframesProperty
        {
            get { return Child(iKeyframePropIdx) as EnableKeyframesProperty; }
        }

        public ActivateParameterProperty ActivateParameterProperty
        {
            get { return Child(iActivatePropIdx) as ActivateParameterProperty; }
        }

        /// <summary>
        /// The smallest value of the wrapped property where it is a number with a range, else 0.
        /// </summary>
        public virtual double GetMinRange()
        {
            ValuePropertyDouble property = ValueProperty as ValuePropertyDouble;
            return property != null ? property.MinRange : 0;
        }

        /// <summary>
        /// The wrapper a child (the value property or one of its toggles) belongs to, or null.
        /// </summary>
        public static ExtendedParameterValuePropertyBase FromSubProperty(ValuePropertyBase subProperty)
        {
            return subProperty != null ? subProperty.Parent as ExtendedParameterValuePropertyBase : null;
        }

        private ValuePropertyBase Child(int index)
        {
            return index >= 0 && index < Count ? ValuePropertyList[index] : null;
        }
    }
}
