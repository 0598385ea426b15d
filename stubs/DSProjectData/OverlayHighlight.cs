// Stands in for the DSProjectData COM library (the disc-authoring project model): the OverlayHighlight values (with the names of the older type library beside them).
namespace DSProjectData
{
	public enum OverlayHighlight
	{
		OVERLAY_STATE_NONE = 0,
		OVERLAY_STATE_SELECTED = 1,
		Normal = OVERLAY_STATE_NONE,
		Highlighted = OVERLAY_STATE_SELECTED,
	}
}
