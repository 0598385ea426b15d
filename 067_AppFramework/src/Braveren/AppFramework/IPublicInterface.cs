namespace Braveren.AppFramework
{
    /// <summary>
    /// A service that extenders publish through PublicInterface.
    /// </summary>
    public interface IPublicInterface
    {
        string Description { get; }
    }
}
