/*
 * A snapshot view that exposes a placeholder name and a split-screen area number.
 */
namespace Braveren.TaltaNia
{

    public interface IPlaceholder : IObjectSnapshot, IQueryInterface
    {
        string GetPlaceHolderName();
        int GetSplitScreenAreaNumber();
    }
}
