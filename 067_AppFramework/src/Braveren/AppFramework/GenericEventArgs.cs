using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Event arguments carrying one value.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
