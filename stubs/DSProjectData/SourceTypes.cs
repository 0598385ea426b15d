// Stands in for the DSProjectData COM library (the disc-authoring project model): the SourceTypes values.
namespace DSProjectData
{
	public enum SourceTypes
	{
		SOURCE_TYPE_DEFAULT = 0,
		SOURCE_TYPE_SELECTED = 1,
	}
}
