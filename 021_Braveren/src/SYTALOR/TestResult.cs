/*
 * Outcome of ExecuteTest: Success is zero, then Error and Skipped.
 */
namespace SYTALOR
{
    public enum TestResult
    {
        Success,
        Error,
        Skipped
    }
}
