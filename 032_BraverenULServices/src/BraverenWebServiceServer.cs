namespace Braveren.ULServices
{
    /// <summary>
    /// The web service server the cloud manager calls; the numbers its SetServer command takes.
    /// </summary>
    public enum BraverenWebServiceServer
    {
        Production = 0,
        Staging = 1,
        Development = 2,
        Local = 3
    }
}
