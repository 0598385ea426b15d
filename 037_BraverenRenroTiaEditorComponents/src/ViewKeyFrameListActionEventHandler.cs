/*
 * Callback for a keyframe list action, given its position, shift, value and edit action type.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public delegate void ViewKeyFrameListActionEventHandler(ViewKeyFrameListAction action, MTime position, MTime shift, double value, EditActionType actionType);
}
