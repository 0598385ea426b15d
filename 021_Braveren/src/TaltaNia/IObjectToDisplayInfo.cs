using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Builds the property info XML that the asset inspector shows for a media object or asset.
    /// </summary>
    public interface IObjectToDisplayInfo : IPublicInterface
    {
        string GetDisplayInfoXml(object obj, DisplayInfoDetailLevel level);
    }
}
