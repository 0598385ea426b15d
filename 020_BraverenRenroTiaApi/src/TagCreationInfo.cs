namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Sets information about tag creation
    /// </summary>
    public enum TagCreationInfo
    {
        /// <summary>
        /// creat tag only
        /// </summary>
        Create,
        
        /// <summary>
        /// automatically applies the selected or created tag to all elements in
        /// the current grid view
        /// </summary>
        Apply,
    }
}
