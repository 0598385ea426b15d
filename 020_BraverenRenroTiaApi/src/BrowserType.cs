/*
 * Values are numbered from zero in declaration order, so Unknown is 0 and is the default of an
 * unset field. Inserting or reordering names changes every later value.
 */
namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The view that the media library currently browses.
    /// </summary>
    public enum BrowserType
    {
        Unknown,
        AllMedia,
        Audio,
        Bin,
        Collection,
        Collections,
        Content,
        DVDProject,
        Library,
        MissingMedia,
        MovieProject,
        MuserkMusic,
        Photo,
        ProjectBin,
        ProjectPackages,
        Query_Combined_Custom_Music,
        Query_Combined_House_Music,
        TripleScoopMusic,
        Video,
    }
}
