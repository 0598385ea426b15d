/*
 * Media object kinds: none, photos, audio or video, numbered 0 to 3.
 */
namespace Braveren.RenroTia.Api
{

    public enum ObjType
    {
        None = 0x00,
        Photos = 0x01,
        Audio = 0x02,
        Video = 0x03
    }
}
