/*
 * Background rendering during playback: off 1, on 2, auto 3; 0 has no name.
 */
namespace Braveren.TaltaNia
{
    public enum RTBGRenderWhilePlay : int
    {
        BGR_Play_Off = 1,
        BGR_Play_On = 2,
        BGR_Play_Auto = 3
    }
}
