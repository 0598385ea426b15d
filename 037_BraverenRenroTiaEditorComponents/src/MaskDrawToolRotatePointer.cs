/*
 * Turns left-button drags on the mask canvas into per-event pointer offsets. OnMouseDown stores
 * the press point. Each move with the left button held stores the offset since the previous event
 * in DX and DY and moves the stored point on. OnMouseUp stores the final offset and releases mouse
 * capture, and whoever drives the tool reads DX and DY after these calls. IsRotateOrTrans picks
 * which of the two loaded cursors the canvas shows while the mouse moves.
 */
using System;
using System.Windows;
using Braveren.AppFramework.WPF;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class MaskDrawToolRotatePointer : Braveren.AppFramework.WPF.DrawToolBase
    {
        private Cursor _RotateCursor;
        private Cursor _TransCursor;

        public MaskDrawToolRotatePointer( ) 
        {
            // Both cursors are loaded once, here, from .cur resources addressed by absolute pack
            // URIs, and are reused for every later cursor change.
            Uri uri = new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/3DProperty/RotateCursor.cur", UriKind.Absolute);
            var sri = Application.GetResourceStream(uri);
            _RotateCursor = new Cursor(sri.Stream);

            uri = new Uri("pack://application:,,,/X_MovieEditorComponents;component/MaskEditor/3DProperty/MoveCursor.cur", UriKind.Absolute);
            sri = Application.GetResourceStream(uri);
            _TransCursor = new Cursor(sri.Stream);
        }

        public bool IsRotateOrTrans { get; set; }

        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            if (DrawCanvas == null)
                return;

            if (e.ChangedButton != MouseButton.Left)
                return;

            Point pos = Mouse.GetPosition(DrawCanvas);

            _lastPoint = pos;
        }

        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            MaskDrawingCanvas canvas = DrawCanvas as MaskDrawingCanvas;
            // The cursor is set on every move, even with no button pressed, so it follows the
            // current mode: the rotate cursor when IsRotateOrTrans is true, the move cursor
            // otherwise.
            canvas.Cursor = IsRotateOrTrans ? _RotateCursor : _TransCursor;

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            Point pos = Mouse.GetPosition(DrawCanvas);
            // The offset is measured from the previous event, not from the press point: moving
            // from (100,50) to (104,47) gives DX 4 and DY -3.
            DX = pos.X - _lastPoint.X;
            DY = pos.Y - _lastPoint.Y;

            _lastPoint = pos;
        }

        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point pos = Mouse.GetPosition(DrawCanvas);
            // The final offset is taken against the last stored point, and _lastPoint is not
            // advanced here.
            DX = pos.X - _lastPoint.X;
            DY = pos.Y - _lastPoint.Y;

            DrawCanvas.ReleaseMouseCapture();
        }

        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas == null)
                return;

            // The rotate cursor is set whatever IsRotateOrTrans holds; the move cursor appears
            // only once OnMouseMove runs.
            DrawCanvas.Cursor = _RotateCursor;
        }

        private Point _lastPoint = new Point(0, 0);

        public double DX = 0;
        public double DY = 0;
    }
}
