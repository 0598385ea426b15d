/*
 * Holds a mask shape tool type together with a list of selected graph indices, both set in the
 * constructor and read back through the getters.
 */
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ToolMemento
    {
        private MaskShapeToolType type;
        private List<int> selectedList;
        public ToolMemento(MaskShapeToolType type, List<int> selectedGraph)
        {
            this.type = type;
            // The list is kept by reference, so later changes to the caller's list show through
            // getSelectedGraph.
            this.selectedList = selectedGraph;
        }

        public MaskShapeToolType getType()
        {
            return this.type;
        }

        public List<int> getSelectedGraph()
        {
            return this.selectedList;
        }
    }
}
