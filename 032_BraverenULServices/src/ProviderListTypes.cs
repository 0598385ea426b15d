namespace Braveren.ULServices
{
    /// <summary>
    /// The provider lists the connector can make; ProviderListSettingsMap gives each its filter.
    /// </summary>
    public enum ProviderListTypes
    {
        websessions
    }
}
