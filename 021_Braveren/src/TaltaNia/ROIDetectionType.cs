/*
 * ROI detection kinds: None is 0 and ABSimple is 1.
 */
namespace Braveren.TaltaNia
{
    public enum ROIDetectionType
    {
        None = 0,
        ABSimple
    }
}
