namespace Braveren.RenroTia.Api
{
    using System;

    /// <summary>
    /// three ways to select tag
    /// </summary>
    [Flags]
    public enum TagCheckMode
    {
        /// <summary>
        /// Flag values; List is 1 and All is 2, so they are not in declaration order.
        /// </summary>
        None = 0, All = 2, List = 1, NotTagged = 4
    }
}
