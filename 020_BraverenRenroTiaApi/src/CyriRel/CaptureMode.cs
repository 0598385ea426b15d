/*
 * Selects what a capture records: video alone, audio alone, or both together.
 */
namespace Braveren.RenroTia.Api.CyriRel
{
    public enum CaptureMode
    {
        VideoOnly,
        AudioOnly,
        VideoAudio
    }
}
