// Stand-in for the cloud library's media type; the names and bits the cloud manager reads.
namespace UnifiedLibrary
{
    internal enum MediaType
    {
        Video = 1,
        Audio = 2,
        Photo = 4,
        Project = 8,
        Generic = 1023
    }
}
