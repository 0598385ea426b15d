/*
 * Result of a disk space estimate: space needed and used, media size, play times, a quality figure
 * and an enough-space flag.
 */
namespace Braveren.TaltaNia
{
    public interface IDiskSpaceEstimation
    {
        ulong SpaceNeeded { get; }
        
        ulong SpaceUsedTemporal { get; }

        ulong SpaceUsedFinal { get; }

        ulong MediaSize { get; }

        uint MediaSizePlayTime { get; }

        uint UsedPlayTime { get; }

        uint Quality { get; }

        bool IsEnoughSpace { get; }
    }
}
