/*
 * Processing quality, where lower numbers mean higher quality: High 0 to Low 2, then Off 3.
 */
namespace Braveren.TaltaNia
{
    public enum RTProcessingQuality : int
    {
        PQ_High = 0,
        PQ_Mid = 1,
        PQ_Low = 2,
        // No processing.
        Off = 3
    }
}
