/*
 * Opening and Closing hooks that a host calls on a tool panel.
 */
namespace Braveren.RenroTia.EditorComponents.Smart
{
    #region IToolObserver
    public interface IToolObserver
    {
        void Opening();
        void Closing();
    }
    #endregion
}
