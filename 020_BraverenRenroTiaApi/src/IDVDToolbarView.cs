using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The disc editor's toolbar.
    /// </summary>
    public interface IDVDToolbarView : IView
    {
        string Description { get; }
    }
}
