using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The four-cornered plane of a 3D track mask: a multi-polygon read from the track's operator
    /// property (its four corner points), drawn and edited as one, without writing back on creation.
    /// </summary>
    internal class MaskGraphQuadrilateral : MaskGraphMultiPolygon
    {
        public MaskGraphQuadrilateral(DrawingCanvasBase parent, IOperatorProperty iop, MTime position, MTime duration)
            : base(parent, iop, position, duration, false)
        {
        }
    }
}
