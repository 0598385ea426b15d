/*
 * Reports, by property name, what changed in a track view structure.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void TrackViewStructureChangeEventHandler(ITrackViewStructure sender, string propertyName);
}
