// Stands in for the DSProjectData COM library (the disc-authoring project model): the encoding parameters of a project or menu.
namespace DSProjectData
{
	public interface IDSEncodingParams
	{
		AspectRatio AspectRatio { get; set; }
	}
}
