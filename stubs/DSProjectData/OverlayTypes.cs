// Stands in for the DSProjectData COM library (the disc-authoring project model): the OverlayTypes values (with the names of the older type library beside them).
namespace DSProjectData
{
	public enum OverlayTypes
	{
		OVERLAY_TYPES_INTERNAL = 0,
		OVERLAY_TYPES_EXTERNAL = 1,
		Photo = OVERLAY_TYPES_EXTERNAL,
	}
}
