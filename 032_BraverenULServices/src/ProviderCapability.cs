namespace Braveren.ULServices
{
    /// <summary>
    /// Provider capability bits of the web service's provider list.
    /// </summary>
    public enum ProviderCapability : uint
    {
        upload = 1
    }
}
