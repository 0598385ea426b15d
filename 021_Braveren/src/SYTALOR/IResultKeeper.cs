/*
 * Exposes result and failure strings, plus a nested keeper for variation results.
 */
namespace SYTALOR
{
    public interface IResultKeeper
    {
        string Result { get; }

        string ResultFailed { get; }

        IResultKeeper VariationsResult { get; }
    }
}
