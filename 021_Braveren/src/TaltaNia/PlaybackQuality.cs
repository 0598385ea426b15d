/*
 * Quality codes combined by bitwise or without the Flags attribute: Render 1, Editing 2, Bypass 4,
 * and Preview and Default 0.
 */
namespace Braveren.TaltaNia
{
    public enum PlaybackQuality : int
    {
        PQ_Preview,
        PQ_Render,
        PQ_Editing,
        PQ_Bypass = 4,
        PQ_Default = PQ_Preview,
        /// <summary>
        /// 2 | 1 gives 3; PQ_BypassEditing below is 4 | 2, which is 6.
        /// </summary>
        PQ_EditRender = PQ_Editing | PQ_Render,
        PQ_BypassEditing = PQ_Bypass | PQ_Editing,

        // Spellings used by several parts.
        Best = PQ_Render,
        GeneratedRender = PQ_Render
    }
}
