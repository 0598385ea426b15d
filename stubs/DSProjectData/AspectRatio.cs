// Stands in for the DSProjectData COM library (the disc-authoring project model): the AspectRatio values (numbered as the program's own MyDVDAspectRatio).
namespace DSProjectData
{
	public enum AspectRatio
	{
		H4x3 = 1,
		H16x9 = 2,
	}
}
