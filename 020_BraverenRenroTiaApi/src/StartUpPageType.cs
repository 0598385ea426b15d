namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// StartUp type (as startupPage)
    /// </summary>
    public enum StartUpPageType
    {
        /// <summary>
        /// Auto leaves the choice to the user's experience level.
        /// </summary>
        Welcome,//welcome book
        Edit,
        Author,
        Auto//defined by user experience level
    }
}
