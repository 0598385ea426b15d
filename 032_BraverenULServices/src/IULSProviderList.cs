namespace Braveren.ULServices
{
    /// <summary>
    /// The providers of one ProviderListTypes entry, as the web service lists them.
    /// </summary>
    public interface IULSProviderList
    {
        uint Categories { get; }
        void UpdateProviders();
        IULSProvider GetProvider(string name);
    }
}
