namespace Braveren.ULServices
{
    /// <summary>
    /// Provider category bits of the web service's provider list.
    /// </summary>
    public enum ProviderCategory : uint
    {
        video = 1
    }
}
