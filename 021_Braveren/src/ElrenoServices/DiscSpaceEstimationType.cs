/*
 * What a disc space estimate covers: export files, render files or target media.
 */
namespace Braveren.TaltaNia
{
    public enum DiscSpaceEstimationType 
    {
        ExportFiles,
        RenderFiles,
        TargetMedia
    }
}
