/*
 * Object-mask kinds: an arrow, highlights and four bubble styles, numbered from 0.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public enum ObjectMaskType
	{
		ObjectMask_Arrow = 0,
		ObjectMask_Highlights,
		ObjectMask_EllipseBubble,
		ObjectMask_CloudBubble,
		ObjectMask_RectangleBubble,
		ObjectMask_ExplosionBubble
	};
}
