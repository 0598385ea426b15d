/*
 * Provides a text tool whose mouse and cursor overrides have empty bodies, so canvas events do
 * nothing. A text graph is added only by calling CreateText, which builds the graph from the
 * registered text operator, appends it and selects it.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class MaskDrawToolText : DrawToolBase
    {
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {

        }

        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {

        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {

        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
        }

        /// <summary>
        /// The new graph is selected by index GraphCount - 1, which relies on AddGraph placing it
        /// last. The operator passes through AsyncSubPropName before the graph is built from it.
        /// </summary>
        public void CreateText(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas == null)
                return;

            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            IOperatorPropertyHelper helper = Braveren.AppFramework.PublicInterface.Get<IOperatorPropertyHelper>();
            IOperatorProperty op = helper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Text);
            op = canvas.AsyncSubPropName(op, false);
            MaskGraphText graph = new MaskGraphText(canvas, op, canvas.EffectPosition, canvas.EffectDuraiont, true);

            canvas.AddGraph(graph);
            canvas.SelectGraph(canvas.GraphCount - 1);
            canvas.SetUpdateCurGroupPositionIsExpended();
        }
    }
}
