namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines the behavior of a keyword filter: Match exact words or partial words.
    /// </summary>
    public enum KeywordMatchMode
    {
        /// <summary>
        /// keyword matches if contained in any place of a word.
        /// </summary>
        Partial = 0,

        /// <summary>
        /// keyword must match a complete word.
        /// </summary>
        Exact = 1,

        /// <summary>
        /// keyword must match at the beginning of a word.
        /// </summary>
        StartsWith = 2,

        Contains = Partial,
        Starts = StartsWith,
    }
}
