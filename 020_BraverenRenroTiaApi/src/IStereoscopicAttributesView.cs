using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title editor view StereoscopicAttributesView; a view factory hands it out by this type.
    /// </summary>
    public interface IStereoscopicAttributesView : IView
    {
    }
}
