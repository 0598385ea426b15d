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
        None = 0, All = 2, List = 1, NotTagged = 4,

        // States of a tag check box against the selection, and the ways a tag query matches.
        CheckAny = 0x8, CheckFalse = 0x10, CheckTrue = 0x20, MatchMissing = 0x40, MatchPresent = 0x80,
        SelectExact = 0x100, XTagMatches = 0x200,

        // Names the tag editor uses for the values above.
        SelectNonTagged = NotTagged
    }
}
