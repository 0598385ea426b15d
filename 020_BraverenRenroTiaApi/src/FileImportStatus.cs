/*
 * Stages reported for a file import, from start to job end.
 */
namespace Braveren.RenroTia.Api
{
    public enum FileImportStatus
    {
        Started,
        Running,
        Finished,
        JobFinished,
    }
}
