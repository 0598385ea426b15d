using Braveren.TaltaNia;

/// <summary>
/// This declares only a description, with no encoding members.
/// </summary>
public class ImageEncodingService : IImageEncodingService {

    public virtual string Description => "Image Encoding Service";

    public ImageEncodingService() {
    }
}
