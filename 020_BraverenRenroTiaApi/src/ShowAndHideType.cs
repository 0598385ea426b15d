namespace Braveren.RenroTia.Api
{
    /// <remarks>This enum add for Show All and Hide Used File View menu button</remarks>
    public enum ShowAndHideType
    {
        /// <summary>
        /// Picks which library files are listed based on whether the project uses them.
        /// </summary>
        ShowAll = 0,
        HideUsedFiles,
        HideUnusedFiles,
    }
}
