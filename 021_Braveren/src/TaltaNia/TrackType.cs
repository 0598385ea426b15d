/*
 * Kinds of track, with Normal at zero as the default value.
 */
namespace Braveren.TaltaNia
{
    public enum TrackType
    {
        Normal,
        Effect,
        Mask,
        Visual
    }
}
