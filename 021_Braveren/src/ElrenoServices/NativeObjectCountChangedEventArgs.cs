using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Count is 0 when no instances of the class exist.
    /// </summary>
    public class NativeObjectCountChangedEventArgs : EventArgs
    {
        public String ClassName;    //Type of native object

        public Int32 Count;     //Count. Count == 0 when the class isn't be instantiated.
    }
}
