// Stands in for the DSProjectData COM library (the disc-authoring project model): the ContentStyle values.
namespace DSProjectData
{
	public enum ContentStyle
	{
		Normal = 0,
		ContentOnly = 1,
		NavigationButtonOnly = 2,
		Albumn = 3,
	}
}
