// Stands in for the DSProjectData COM library (the disc-authoring project model): the TVStandard values.
namespace DSProjectData
{
	public enum TVStandard
	{
		NTSC = 0,
		PAL = 1,
	}
}
