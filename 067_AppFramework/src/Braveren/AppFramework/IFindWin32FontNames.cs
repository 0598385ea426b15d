namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells the Win32 (GDI) name of a font family that WPF knows under its localized name.
    /// </summary>
    public interface IFindWin32FontNames : IPublicInterface
    {
        /// <summary>Whether the names have been gathered yet.</summary>
        bool HasFontNames { get; }

        /// <summary>The Win32 name of the family, or null when it is unknown.</summary>
        string GetWin32FontName(string wpfFontName);
    }
}
