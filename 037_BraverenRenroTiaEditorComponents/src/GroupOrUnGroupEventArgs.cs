/*
 * Carries two independent flags saying whether grouping and ungrouping are currently possible.
 */
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class GroupOrUnGroupEventArgs
    {
        public bool CanGroup;
        public bool CanUnGroup;
    }
}
