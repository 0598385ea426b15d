using System.Windows.Markup;
using System.Windows;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// Container of translatable string.
    /// </summary>
    [ContentProperty("Content")]
    public class LocalizableString
    {
        /// <summary>
        /// Usual comment for translators.
        /// </summary>
        // ReSharper disable once StyleCop.SA1623
        // ReSharper disable once StyleCop.SA1642
        [Localizability(LocalizationCategory.Text, Modifiability = Modifiability.Modifiable, Readability = Readability.Readable)]
        public string Content { get; set; }

        /// <summary>
        /// Gets the <see cref="LocalizableString" />'s string content.
        /// </summary>
        /// <returns>The content.</returns>
        public override string ToString()
        {
            // Can return null when Content was never set.
            return Content;
        }
    }
}
