/*
 * Preview resolution choice: none, low or high, numbered 0 to 2.
 */
namespace Braveren.TaltaNia
{
    public enum PreviewResolutionOption
    {
        None,
        Low,
        High
    }
}
