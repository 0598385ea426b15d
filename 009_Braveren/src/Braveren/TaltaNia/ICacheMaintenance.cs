using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The maintenance service of the engine's caches that S_iaf_NGEBase publishes.
    /// </summary>
    public interface ICacheMaintenance : IPublicInterface
    {
    }
}
