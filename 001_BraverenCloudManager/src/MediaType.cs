/*
 * Media kinds as single bits. Generic, 1023, sets all ten low bits.
 */
namespace Braveren.CloudManager
{
    enum MediaType
    {
        Video = 1,
        Audio = 2,
        Photo = 4,
        Project = 8,
        Generic = 1023
    }
}
