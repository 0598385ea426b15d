namespace Braveren.ULServices
{
    /// <summary>
    /// One upload or storage site of the web service's provider list.
    /// </summary>
    public interface IULSProvider
    {
        int ID { get; }
        string Name { get; }
        uint Capabilities { get; }
        int AppId { get; }
    }
}
