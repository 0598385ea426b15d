/*
 * Delegate that asks which keyframe-list action applies at a position; the handler may move the
 * position (passed by ref) and gets a snap value.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public delegate ViewKeyFrameListAction AskForFaderKeyTypeEventHandler(ref MTime position, MTime snap);
}
