/*
 * Lets a watch folder editor commit or discard its pending changes.
 */
namespace Braveren.RenroTia.Api
{
    public interface IWatchFolderEditor
    {
        void ApplyChanges();

        void CancelChanges();
    }
}
