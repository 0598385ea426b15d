/*
 * A single settable flag that says whether a view is enabled.
 */
namespace Braveren.RenroTia.EditorComponents.Export
{
    public interface IViewEnableState
    {
        bool IsViewEnabled { get; set; }
    }
}
