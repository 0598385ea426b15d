using System.Collections.Generic;

namespace Braveren.AppFramework.WPF.Skins
{
    /// <summary>
    /// The program's skin, published by the part that loads it.
    /// </summary>
    public interface ISkin
    {
        /// <summary>
        /// The skin in use, by its position in SkinNames.
        /// </summary>
        int SkinIndex { get; set; }

        IEnumerable<string> SkinNames { get; }

        bool ShowTestWindow { get; set; }
    }
}
