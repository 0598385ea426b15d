using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The disc menu list.
    /// </summary>
    public interface IDVDMenuListView : IView
    {
        string Description { get; }
    }
}
