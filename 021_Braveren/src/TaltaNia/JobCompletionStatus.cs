/*
 * How a job ended: succeeded, aborted or failed, with None as 0.
 */
namespace Braveren.TaltaNia
{
    public enum JobCompletionStatus : int
    {
        None = 0,
        Succeeded = 1,
        Aborted  = 2,
        Failed   = 3
    };
}
