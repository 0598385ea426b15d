// Stands in for the DSProjectData COM library (the disc-authoring project model): the DVDProjectTargetType values.
namespace DSProjectData
{
	public enum DVDProjectTargetType
	{
		TargetDevice = 0,
		TargetISO = 1,
		TargetFolder = 2,
	}
}
