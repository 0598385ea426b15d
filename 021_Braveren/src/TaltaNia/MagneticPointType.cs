/*
 * Kinds of magnetic point: default, markers or clip markers, numbered 0 to 2.
 */
namespace Braveren.TaltaNia
{
    public enum MagneticPointType : int
    {
        Default
        , Markers
        , ClipMarkers
    }
}
