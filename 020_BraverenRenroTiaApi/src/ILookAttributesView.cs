using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title editor view LookAttributesView; a view factory hands it out by this type.
    /// </summary>
    public interface ILookAttributesView : IView
    {
    }
}
