/*
 * Search direction: up, down, closest or exact match, numbered 0 to 3.
 */
namespace Braveren.TaltaNia
{
    public enum SearchDirection
    {
        Up = 0,
        Down = 1,
        Closest = 2,
        Exact = 3
    }
}
