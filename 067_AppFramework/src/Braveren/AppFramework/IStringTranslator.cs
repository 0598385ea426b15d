namespace Braveren.AppFramework
{
    /// <summary>
    /// Translates display names through the program's string resources.
    /// </summary>
    public interface IStringTranslator
    {
        /// <summary>
        /// The text found under keyPrefix + text, or the text itself where there is none.
        /// </summary>
        string Translate(string text, string keyPrefix);

        /// <summary>
        /// The text found under the text itself as key, or the text.
        /// </summary>
        string Translate(string text);
    }
}
