using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A mask rectangle whose corner handles resize freely: the pointer tool never locks its
    /// aspect ratio.
    /// </summary>
    internal class MaskGraphRect2 : MaskGraphRectangle
    {
        public MaskGraphRect2(DrawingCanvasBase parent, double left, double top, double right, double bottom,
             IOperatorProperty iop, MTime position, MTime duration)
            : base(parent, left, top, right, bottom, iop, position, duration)
        {
        }
    }
}
