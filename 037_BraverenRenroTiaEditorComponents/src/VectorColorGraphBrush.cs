/*
 * Holds the state of a single painted selection and draws it: the stroke's canvas points, the
 * brush radius, the image-sized mask, the BGRA border buffer filled by native code, and a
 * one-element erased flag. Drawing renders the border buffer as a 96 DPI bitmap stretched over the
 * whole canvas. The graph exposes no handles, cannot be moved, and Contains returns false, so hit
 * tests never match it. A canvas resize asks the parent canvas to rebuild the area and then
 * redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// 画刷绘制
    /// </summary>
    internal class VectorColorGraphBrush : VectorColorGraphBase
    {
        public VectorColorGraphBrush(DrawingCanvasBase parent) : base(parent) { }

        public List<Point> PointList
        {
            get
            {
                return _pointList;
            }
        }

        private double _brushRadius = 10;
        public double BrushRadius
        {
            get
            {
                return _brushRadius;
            }
            set
            {
                if (_brushRadius != value)
                {
                    _brushRadius = value;
                }
            }
        }
        public byte[] AreaBorder = null;
        public byte[] VectorColorBrushMask = null;
        /// <summary>
        /// A one-element array, so its single slot can be passed by ref to the native routine and
        /// read back afterwards.
        /// </summary>
        public int[] IsAllErased = new int[1];
        private List<Point> _pointList = new List<Point>();

        public override void Draw(DrawingContext drawingContext)
        {
            DrawBrush(drawingContext);
        }

        private void DrawBrush(DrawingContext drawingContext)
        {
            VectorColorDrawingCanvas DrawCanvas = ParentDrawingCanvas as VectorColorDrawingCanvas;
            if (DrawCanvas == null) return;

            // Nothing is drawn until a border buffer exists. Its size must equal the canvas width
            // × height × 4, matching the stride given to BitmapSource.Create.
            if (AreaBorder != null)
            {
                int Width = (int)(DrawCanvas.ActualWidth);
                int Height = (int)(DrawCanvas.ActualHeight);
                int stride = Width * 4;
                BitmapSource bitmap = BitmapSource.Create(Width, Height, 96, 96, PixelFormats.Bgra32, null, AreaBorder, stride);
                drawingContext.DrawImage(bitmap, new Rect(0, 0, DrawCanvas.ActualWidth, DrawCanvas.ActualHeight));
            }
        }
        public void AddPoint(Point point)
        {
            _pointList.Add(point);
        }

        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            return null;
        }

        /// <summary>
        /// HandleCount is zero and Contains returns false, so the result is always HIT_NONE.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct result = new BraverenDrawHitResultStruct();
            for (int i = 1; i <= HandleCount; i += 1)
            {
                Rect rect = GetHandleRectangle(i);
                if (rect.Contains(point))
                {
                    result.Result = HitResult.HIT_HANDLE;
                    result.HitHandleNumber = i;
                    return result;
                }
            }
            if (Contains(point))
            {
                result.Result = HitResult.HIT_GRAPH;
                return result;
            }
            return new BraverenDrawHitResultStruct() { Result = HitResult.HIT_NONE };
        }

        public override bool Contains(Point point)
        {
            return false;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return null;
        }

        public override Point GetHandle(int handleNumber)
        {
            return new Point(0, 0);
        }

        public override int HandleCount
        {
            get { return 0; }
        }

        public override void Move(double deltaX, double deltaY)
        {

        }

        /// <summary>
        /// The border buffer depends on the canvas size, so it is rebuilt before the graph redraws.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            var parent = ParentDrawingCanvas as VectorColorDrawingCanvas;
            parent.RefreshVectorColorArea();
            RefreshDrawing();
        }
    }
}
