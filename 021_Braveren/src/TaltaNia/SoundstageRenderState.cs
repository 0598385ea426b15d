/*
 * Soundstage render progress: not rendered 0, rendering 1, complete 2.
 */
namespace Braveren.TaltaNia
{
    public enum SoundstageRenderState : int
    {
        NotRendered = 0,
        Rendering,
        RenderComplete
    }
}
