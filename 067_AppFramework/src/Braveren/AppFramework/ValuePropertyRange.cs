using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A value property whose value lies between MinRange and MaxRange.
    /// </summary>
    [Serializable]
    public abstract class ValuePropertyRange<T, TRange> : ValueProperty<T>
    {
        public abstract TRange MinRange { get; set; }

        public abstract TRange MaxRange { get; set; }
    }
}
