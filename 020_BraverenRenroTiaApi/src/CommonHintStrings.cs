namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Hints handed to the editor model factories with the object to open.
    /// </summary>
    public static class CommonHintStrings
    {
        /// <summary>
        /// The object was just inserted into the movie (the movie editor opens its editor with it).
        /// </summary>
        public const string InsertedNewObject = "InsertedNewObject";
    }
}
