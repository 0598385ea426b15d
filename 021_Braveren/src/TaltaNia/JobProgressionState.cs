/*
 * A job's stage, from None (0) through Started and InProgress to Completed (3).
 */
namespace Braveren.TaltaNia
{
    public enum JobProgressionState : int
    {
        None = 0,
        Started = 1,
        InProgress = 2,
        Completed = 3
    }
}
