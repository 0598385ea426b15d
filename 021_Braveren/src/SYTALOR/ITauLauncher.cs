/*
 * Runs all tests, one test by index, or a given ITAUTest from Tests, passing results out, and
 * produces a report and a summary.
 */
using System.Collections.Generic;
using Braveren.AppFramework;

namespace SYTALOR
{
    public interface ITauLauncher : IPublicInterface
    {
        bool ExecuteTests(out string result);
        int GetTestCount();
        bool ExecuteTests(int testIndex, out string result);
        TestResult ExecuteTest(ITAUTest test, out IResultKeeper result);
        string GetReport();
        string GetSummary();

        ICollection<ITAUTest> Tests { get; }
    }
}
