/*
 * How scenes are found: none, content, date and time, or interval, numbered 0 to 3.
 */
namespace Braveren.TaltaNia
{
    public enum SceneDetectionType
    {
        None = 0,
        Content = 1,
        DateAndTime = 2,
        Interval = 3
    }
}
