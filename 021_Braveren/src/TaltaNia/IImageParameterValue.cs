/*
 * Fill parameter that names an image and a source reference ID.
 */
namespace Braveren.TaltaNia
{
    public interface IImageParameterValue : IFillParameterValue
    {
        string ImageName { get; set; }
        int SourceRefID { get; set; }
    }
}
