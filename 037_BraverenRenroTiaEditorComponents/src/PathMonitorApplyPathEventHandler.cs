/*
 * Callback signature that receives the collection of path points to apply.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public delegate void PathMonitorApplyPathEventHandler(PathPointCollection pointList);
}
