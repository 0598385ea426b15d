using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
    /// <summary>
    /// Any action from a set of predefined action types that may be performed after locating and before executing an asset
    /// during an BeginAssetSearch operation.
    /// </summary>
    public enum LocateAction
    {
        /// <summary>
        /// Don't perform any action.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Add the asset to the current results of the query in a flat search.
        /// Place twin under folder in a hierarchy search.
        /// </summary>
        AddToQueryResults = 0x1,
        /// <summary>
        /// Remove the asset from the current results of the query in a flat search; nothing in a hierarchy search.
        /// </summary>
        RemoveFromQueryResults = 0x2
    }
}
