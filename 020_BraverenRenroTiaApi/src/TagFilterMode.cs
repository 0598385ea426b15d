namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Filter modes for query.
    /// </summary>
     public enum TagFilterMode
    {
         /// <summary>
         /// Filter for assets tagged with at least one keyword .
         /// </summary>
        Any,

        /// <summary>
        /// Filter for assets tagged with all selected keywords.
        /// </summary>
        All,

        /// <summary>
        /// Filter for assets that are not tagges with the selected keywords.
        /// </summary>
        NotAny,

        /// <summary>
        /// How the tag filter is shown: radio buttons, check boxes or a menu.
        /// </summary>
        RadioButtonTagFilter,
        CheckboxTagFilter,
        MenuTagFilter,

        // Names the library uses for the values above.
        Or = Any,
        MatchAny = Any,
        And = All,
        NoneOf = NotAny,
        MatchMissing = NotAny,
    }
}
