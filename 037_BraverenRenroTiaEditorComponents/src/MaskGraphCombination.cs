/*
 * Builds one preview mask by merging the images of several mask graphs and draws it on the editor
 * canvas, with optional 3D pivot and import-object overlays. Draw calls GetUnionImage, which calls
 * GetUnionImageData to render each child graph, mix them in list order through native
 * GraphCalculate routines, and optionally apply the 3D rotation, translation and outline passes.
 * GetUnionImageData also refreshes the cached pivot, marker and import-handle fields, so Draw
 * reads them only after the union has been rebuilt for the current frame. The hit-test, handle and
 * move overrides report nothing, so the combination only renders.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows.Media.Imaging;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    class MaskGraphCombination : MaskGraphBase
    {
        /// <summary>
        /// Pivot and position values, in percent, as read from TdProp on the last 3D union pass;
        /// Draw reuses them to place the pivot marker.
        /// </summary>
        private float _pivotX = 0.0f;
        private float _pivotY = 0.0f;
        private float _pivotZ = 0.0f;
        private float _posX = 0.0f;
        private float _posY = 0.0f;
        private float _posZ = 0.0f;
        /// <summary>
        /// Pivot type from the last 3D pass; 0 means Draw computes the marker from pivot plus
        /// position, any other value uses _calcX/_calcY.
        /// </summary>
        private int _pivotType = 1;
        /// <summary>
        /// Import-object shape values from TdProp, with position and size divided by 100 into
        /// fractions of the content size and rotation in degrees with its sign flipped.
        /// </summary>
        private double _shapePosX;
        private double _shapePosY;
        private double _shapeSizeX;
        private double _shapeSizeY;
        private double _shapeRotate;
        /// <summary>
        /// Source aspect dimensions set through SetOriginShapeSize; if either is 0 or they are
        /// equal, no aspect correction is applied to the handles.
        /// </summary>
        private double _originShapeSizeX;
        private double _originShapeSizeY;
        /// <summary>
        /// Transformed pivot marker position as a fraction of preview width and height; -1 marks
        /// "not computed", and Draw ignores any value that is not above 0.
        /// </summary>
        private double _calcX = -1;
        private double _calcY = -1;
        private bool _apply3DProperty;
        private bool _isEditImportObject;

        /// <summary>
        /// Child graphs in mixing order: the first one with an image is the base, and each later
        /// one is combined into it with its own mix type.
        /// </summary>
        public List<MaskGraphBase> GraphList
        {
            get { return _graphList; }
        }
        private List<MaskGraphBase> _graphList = new List<MaskGraphBase>();
        private IOperatorProperty _tdProp;
        /// <summary>
        /// Import-object handles in drawing order: four rotated corners walking around the
        /// rectangle, then the rotate handle last; rebuilt only by GetUnionImageData.
        /// </summary>
        private List<Point> _importObjectHandlePoint = new List<Point>();
        private bool _isFillColor = true;

        public MaskGraphCombination(DrawingCanvasBase parent)
            : base(parent)
        {

        }

        /// <summary>
        /// Stores the source size used to keep the import-object handle rectangle at the source's
        /// aspect ratio.
        /// </summary>
        public void SetOriginShapeSize(double width, double height)
        {
            _originShapeSizeX = width;
            _originShapeSizeY = height;
        }
        public override void Draw(DrawingContext drawingContext)
        {
            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "MaskGraphCombination Draw begin\r\n");
            // Must come first: building the union also updates the pivot, marker and handle fields
            // read further down.
            BitmapSource maskImgSrc = GetUnionImage();
            double unionPosX = 0.0, unionPosY = 0.0;
            GetSelectedGroupPosXY(ref unionPosX, ref unionPosY);
            double width = MaskCanvas.PreviewView.PreviewUIElementWidth;
            double height = MaskCanvas.PreviewView.PreviewUIElementHeight;

            // Centers the preview-sized image in the canvas, then shifts it by the group position,
            // which is scaled by width and height and so is a fraction of the preview size.
            double leftOffset = (ParentDrawingCanvas.ActualWidth - width) / 2.0 - unionPosX * width;
            double topOffset = (ParentDrawingCanvas.ActualHeight - height) / 2.0 - unionPosY * height;
            drawingContext.DrawImage(maskImgSrc, new Rect( leftOffset, topOffset,
                width, height));
            if (Apply3DProperty)
            {
                // Pivot percent maps to a fraction of the preview with 0 at the center and Y
                // pointing up; e.g. pivotX 20 gives 0.7 × width, pivotY 20 gives 0.3 × height. The
                // radius shrinks as pivot Z grows: pivotZ 100 gives 8.
                Point unionPoint = new Point((_pivotX * 0.01 + 0.5) * width, (-_pivotY *  0.01 + 0.5) * height);
                double radius = -_pivotZ * 0.01f + 9;
                unionPoint.X += leftOffset;
                unionPoint.Y += topOffset;
                // The marker offset for type 0 is applied here, since the union step clears the
                // override for that type. For other types the transformed point in
                // _calcX/_calcY normally replaces this value.
                if (_pivotType == 0)
                {
                    unionPoint.X += _posX * 0.01 * width;
                    unionPoint.Y -= _posY * 0.01 * height;
                    radius -= _posZ * 0.01f;
                }

                // A point computed for a non-zero pivot type overrides the one built above,
                // converted from preview fractions back to canvas pixels.
                if (_calcX > 0 && _calcY > 0)
                {
                    unionPoint.X = _calcX * width + leftOffset;
                    unionPoint.Y = _calcY * height + topOffset;
                }
                // Draws the marker as an outer ring, an inner ring of half radius, and four tick
                // lines running from one to two radii outward.
                Pen drawPen = new Pen(
                    new SolidColorBrush(Color.FromArgb(255, 255, 217, 178)), 2);
                drawingContext.DrawEllipse(null, drawPen, unionPoint, radius, radius);
                var crossLinePen = new Pen(
                    new SolidColorBrush(Color.FromArgb(255, 255, 128, 0)), 2);
                drawingContext.DrawEllipse(null, crossLinePen, unionPoint, radius * 0.5, radius * 0.5);
                drawingContext.DrawLine(crossLinePen, new Point(unionPoint.X, unionPoint.Y - radius),
                    new Point(unionPoint.X, unionPoint.Y - radius * 2));
                drawingContext.DrawLine(crossLinePen, new Point(unionPoint.X, unionPoint.Y + radius),
                    new Point(unionPoint.X, unionPoint.Y + radius * 2));
                drawingContext.DrawLine(crossLinePen, new Point(unionPoint.X - radius, unionPoint.Y),
                    new Point(unionPoint.X - radius *2 , unionPoint.Y));
                drawingContext.DrawLine(crossLinePen, new Point(unionPoint.X + radius, unionPoint.Y),
                    new Point(unionPoint.X + radius * 2, unionPoint.Y));
            }
            else if (IsEditImportObject && _importObjectHandlePoint.Count > 0)
            {
                Pen borderPen2 = new Pen(MaskCanvas.FeatherAreaBorderBrush, 1);
                borderPen2.DashStyle = DashStyles.Dash;
                // Stops before the last entry, which is the rotate handle; the modulo by Count-1
                // closes the outline, e.g. with five points it draws 0-1, 1-2, 2-3, 3-0.
                for (int i = 0; i < _importObjectHandlePoint.Count - 1; i++)
                {
                    drawingContext.DrawEllipse(GraphBase._internalBrush, null, _importObjectHandlePoint[i], 3, 3);
                    drawingContext.DrawLine(borderPen2, _importObjectHandlePoint[i], _importObjectHandlePoint[(i + 1) % (_importObjectHandlePoint.Count - 1)]);
                }
                //Draw the last centerPoint
                drawingContext.DrawEllipse(GraphBase._internalBrush, null, _importObjectHandlePoint[_importObjectHandlePoint.Count - 1], 3, 3);

                borderPen2 = new Pen(GraphBase._internalBrush, 1);
                // Joins the midpoint of the top edge (handles 0 and 1) to the rotate handle; the
                // list always holds five points when it is not empty, so index 1 exists.
                Point topCenterPoint = new Point((_importObjectHandlePoint[0].X + _importObjectHandlePoint[1].X) / 2,
                    (_importObjectHandlePoint[0].Y + _importObjectHandlePoint[1].Y) / 2);
                drawingContext.DrawLine(new Pen(GraphBase._internalBrush, 1), topCenterPoint, _importObjectHandlePoint[_importObjectHandlePoint.Count - 1]);
            }

            ResDebug.wPrintf(DebugUser.Af.MaskEditor.Message, "MaskGraphCombination Draw end\r\n");
        }

        /// <summary>
        /// The union is rebuilt from the current canvas size on every Draw, so nothing is cached to
        /// update here.
        /// </summary>
        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
        }

        /// <summary>
        /// The combination is never hit: no containment, no handles, no hit result, and moves and
        /// handle drags do nothing.
        /// </summary>
        public override bool Contains(Point point)
        {
            return false;
        }

        public override int HandleCount
        {
            get { return 0; }
        }

        public override Point GetHandle(int handleNumber)
        {
            return new Point(0, 0);
        }

        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            return new BraverenDrawHitResultStruct() { Result = HitResult.hrNONE };
        }

        public override void Move(double deltaX, double deltaY)
        {
        }

        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            return null;
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return null;
        }

        /// <summary>
        /// Renders one child graph by dispatching on its concrete type; any other type yields null
        /// and is skipped by the union loop.
        /// </summary>
        private BitmapSource GetGraphImage(MaskGraphBase graph)
        {
          if (graph is MaskGraphMultiPolygon)
            {
              MaskGraphMultiPolygon polygonGrapth = graph as MaskGraphMultiPolygon;
              BitmapSource featherImage = polygonGrapth.GetFeatherImage(true);
              return featherImage;
            }
            else if (graph is MaskGraphBrush)
            {
                MaskGraphBrush brushGrapth = graph as MaskGraphBrush;
                BitmapSource featherImage = brushGrapth.GetFeatherImage(true);
                // The brush graph also keeps the rendered feather image in its BrushImg property.
                brushGrapth.BrushImg = featherImage;
                return featherImage;
            }
            else if (graph is MaskGraphDropper)
            {
                BitmapSource dropperImage = (graph as MaskGraphDropper).GetDropperImage(true);
                return dropperImage;
            }
            else if (graph is MaskGraphText)
            {
                BitmapSource textImage = (graph as MaskGraphText).GetTextImage(true);
                return textImage;
            }
            else if (graph is MaskGraphImport)
            {
                BitmapSource importImage = (graph as MaskGraphImport).GetImportImage(true);
                return importImage;
            }
            else if (graph is MaskGraphFace)
            {
                BitmapSource faceImage = (graph as MaskGraphFace).GetFaceImage(true);
                return faceImage;
            }
            else if (graph is MaskGraphFreehand)
            {
                MaskGraphFreehand freehand = graph as MaskGraphFreehand;
                BitmapSource freehandImage = freehand.GetFreehandImage();
                return freehandImage;
            }
            return null;
        }

        /// <summary>
        /// Native mask routines; every call here passes the height as the row count and the width
        /// as the column count, with buffers sized to the preview content.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_UnionPreview")]
        public static extern bool GraphCalculate_MaskTools_UnionPreview(int nRows, int nCols, int unionType, byte[] prevRegion, byte[] currRegion, byte[] unionRegion);


        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_MaskTools_Getboundary")]
        public static extern bool GraphCalculate_MaskTools_Getboundary(int nRows, int nCols, byte[] inIMG, byte[] outIMG, byte[] highLightIMG = null);

        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_Mask3DProperty_ApplyRotationAndTranslation")]
        public static extern bool GraphCalculate_Mask3DProperty_ApplyRotationAndTranslation(
            int nRows, int nCols, int nType, byte[] pData, byte[] pRotation, int pivotType, byte[] pTrans, byte[] pOutData);

        [System.Runtime.InteropServices.DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_Mask3DProperty_ApplyRotationAndTranslationPoint")]
        public static extern bool GraphCalculate_Mask3DProperty_ApplyRotationAndTranslationPoint(
            int nRows, int nCols, float[] pPointList, int nPointCount, byte[] pRotation, int pivotType, byte[] pTrans, float[] pOutPointList);

        /// <summary>
        /// Fills _resultBuf with the mixed mask for the current preview size and returns it;
        /// returns null when either dimension truncates to 0.
        /// </summary>
        private byte[] GetUnionImageData()
        {
            var contentSize = GetPreviewContentSize();
            int width = (int)contentSize.Width;
            int height = (int)contentSize.Height;
            if (width == 0)
            {
                return null;
            }
            if (height == 0)
            {
                return null;
            }
            BitmapSource curSrc = null;
            // The three buffers are fields reused across calls and resized to the current content
            // size each time; only the result is cleared, since the others are overwritten before
            // use.
            _curBuf.ResizeBuf(width, height);
            _resultBuf.ResizeBuf(width, height);
            _curLinkPixels.ResizeBuf(width, height);
            _resultBuf.Clear();
            bool firstGraph = false;
            for (int i = 0; i < _graphList.Count; i++)
            {
                // The mix type is read for every graph, but it only takes effect for graphs after
                // the first one that produces an image.
                int mixType = _graphList[i].GetMixType();

                curSrc = GetGraphImage(_graphList[i]);
                if (curSrc != null)
                {
                    // Stride comes from each source's own pixel width and format, not from the
                    // preview width.
                    int stride = curSrc.PixelWidth * curSrc.Format.BitsPerPixel / 8;
                    if (!firstGraph)
                    {
                        // The first image seeds both the result and the link buffer, so the link
                        // highlight defaults to that image when no later graph is selected for
                        // linking.
                        firstGraph = true;
                        curSrc.CopyPixels(_resultBuf.Buf, stride, 0);
                        _resultBuf.Buf.CopyTo(_curLinkPixels.Buf, 0);
                    }
                    else
                    {
                        curSrc.CopyPixels(_curBuf.Buf, stride, 0);
                        // Combo index minus 2 selects which graph's pixels are copied into the
                        // link buffer; e.g. index 3 picks the graph at position 1. The copy only
                        // happens if that graph produced an image.
                        if (MaskCanvas != null && MaskCanvas.PreviewView != null && MaskCanvas.PreviewView.MaskModel != null &&
                            MaskCanvas.PreviewView.MaskModel.LinkAssetModeComboBoxIndex - 2 == i)
                        {
                            _curBuf.Buf.CopyTo(_curLinkPixels.Buf, 0);
                        }
                        // Mixes the current image into the result in place, using the result
                        // buffer as both input and output.
                        GraphCalculate_MaskTools_UnionPreview(height, width, mixType, _resultBuf.Buf, _curBuf.Buf, _resultBuf.Buf);
                    }
                }
            }
            if (Apply3DProperty && TdProp != null)
            {
                // Rotation data is six floats (three angles, then pivot X, Y, Z) and translation
                // is three; the pivot and position values are also cached for Draw. Y rotation has
                // its sign flipped.
                float[] rotationValue = new float[6];
                float[] posValue = new float[3];
                rotationValue[0] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_RotateX, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                rotationValue[1] = -Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_RotateY, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                rotationValue[2] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_RotateZ, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                _pivotX = rotationValue[3] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PivotX, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                _pivotY = rotationValue[4] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PivotY, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                _pivotZ = rotationValue[5] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_PivotZ, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                int pivotType = _pivotType = TdProp.InterpolatePositions<int>(OperatorIDs.Mask3DParameterID_PivotType, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 1, 0);
                _posX = posValue[0] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_X, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                _posY = posValue[1] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_Y, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));
                _posZ = posValue[2] = Convert.ToSingle(TdProp.InterpolatePositions<double>(OperatorIDs.Mask3DParameterID_Z, ((DrawingCanvasBase)ParentDrawingCanvas as MaskDrawingCanvas).EffectPosition, 0));

                // Values are passed to native code as their raw float bytes, 24 bytes for rotation
                // and 12 for translation.
                List<byte> listRotation = new List<byte>();
                List<byte> listTrans = new List<byte>();
                for (int i = 0; i < 6; i++)
                {
                    listRotation.AddRange(BitConverter.GetBytes(rotationValue[i]));
                }
                for (int i = 0; i < 3; i++)
                {
                    listTrans.AddRange(BitConverter.GetBytes(posValue[i]));
                }
                // Transforms the whole union image in place with the current frame's rotation,
                // pivot and translation.
                GraphCalculate_Mask3DProperty_ApplyRotationAndTranslation(height, width, 24, _resultBuf.Buf, listRotation.ToArray(), pivotType, listTrans.ToArray(), _resultBuf.Buf);
                Point unionPoint = new Point((_pivotX * 0.01 + 0.5) * width, (-_pivotY * 0.01 + 0.5) * height);
                // Pivot type 0 leaves the marker to Draw and resets _calcX/_calcY so Draw does not
                // use an old transformed point.
                if (_pivotType == 0)
                {
                    unionPoint.X += _posX * 0.01 * width;
                    unionPoint.Y -= _posY * 0.01 * height;
                    _calcX = _calcY = -1;
                }
                else
                {
                    // Other pivot types send the untransformed pivot point through the native
                    // point transform with zero rotation, the pivot values, and a Z translation of
                    // pivotZ plus posZ.
                    float[] inPoint = new float[2];
                    float[] outPoint = new float[2];
                    inPoint[0] = Convert.ToSingle(unionPoint.X);
                    inPoint[1] = Convert.ToSingle(unionPoint.Y);
                    listRotation = new List<byte>();
                    float zeroZ = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        listRotation.AddRange(BitConverter.GetBytes(zeroZ));
                    }
                    listRotation.AddRange(BitConverter.GetBytes(_pivotX));
                    listRotation.AddRange(BitConverter.GetBytes(_pivotY));
                    listRotation.AddRange(BitConverter.GetBytes(_pivotZ));
                    listTrans = new List<byte>();
                    listTrans.AddRange(BitConverter.GetBytes(_posX));
                    listTrans.AddRange(BitConverter.GetBytes(_posY));
                    zeroZ = _pivotZ + _posZ;
                    listTrans.AddRange(BitConverter.GetBytes(zeroZ));

                    GraphCalculate_Mask3DProperty_ApplyRotationAndTranslationPoint(height, width, inPoint,1,
                        listRotation.ToArray(), 1, listTrans.ToArray(), outPoint);
                    // The resulting pixel position is stored as a fraction of the preview size so
                    // Draw can rescale it to the canvas.
                    _calcY = Convert.ToDouble(outPoint[1]) / Convert.ToDouble(height);
                    _calcX = Convert.ToDouble(outPoint[0]) / Convert.ToDouble(width);
                }
            }

            if (IsEditImportObject && TdProp != null)
            {
                // Shape position and size are percent values turned into fractions; size defaults
                // to 100, i.e. 1.0. Y position and rotation are sign-flipped for screen
                // coordinates.
                _shapePosX = this.GetValue<double>(OperatorIDs.Mask3DParameterID_ShapePositionX, 0, TdProp) / 100;
                _shapePosY = -this.GetValue<double>(OperatorIDs.Mask3DParameterID_ShapePositionY, 0, TdProp) / 100;
                _shapeSizeX = this.GetValue<double>(OperatorIDs.Mask3DParameterID_ShapeSizeX, 100, TdProp) / 100;
                _shapeSizeY = this.GetValue<double>(OperatorIDs.Mask3DParameterID_ShapeSizeY, 100, TdProp) / 100;
                _shapeRotate = -this.GetValue<double>(OperatorIDs.Mask3DParameterID_ShapeRotate, 0, TdProp);

                Point canvasCenterPoint = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
                double calcShapeSizeX = _shapeSizeX;
                double calcShapeSizeY = _shapeSizeY;
                // Shrinks the longer side by the source ratio; e.g. a 200×100 source at size 1.0
                // gives calcShapeSizeX 0.5 and calcShapeSizeY 1.0.
                if (_originShapeSizeX != 0 && _originShapeSizeX != 0 && _originShapeSizeX != _originShapeSizeY)
                {
                    if (_originShapeSizeX > _originShapeSizeY)
                    {
                        calcShapeSizeX *= _originShapeSizeY / _originShapeSizeX;
                    }
                    else
                    {
                        calcShapeSizeY *= _originShapeSizeX / _originShapeSizeY;
                    }
                }
                // The shape center is measured from the mask canvas center, offset by fractions of
                // the content size, and the handles sit half a scaled size away on each side.
                Point shapeCenterPoint = new Point(canvasCenterPoint.X + _shapePosX * contentSize.Width, canvasCenterPoint.Y + _shapePosY * contentSize.Height);

                Point handle1 = new Point(shapeCenterPoint.X - calcShapeSizeX * contentSize.Width / 2, 
                    shapeCenterPoint.Y - calcShapeSizeY * contentSize.Height / 2);
                Point handle2 = new Point(shapeCenterPoint.X + calcShapeSizeX * contentSize.Width / 2, 
                    shapeCenterPoint.Y - calcShapeSizeY * contentSize.Height / 2);
                Point handle3 = new Point(shapeCenterPoint.X - calcShapeSizeX * contentSize.Width / 2,
                    shapeCenterPoint.Y + calcShapeSizeY * contentSize.Height / 2);
                Point handle4 = new Point(shapeCenterPoint.X + calcShapeSizeX * contentSize.Width / 2,
                    shapeCenterPoint.Y + calcShapeSizeY * contentSize.Height / 2);
                // The rotate handle sits 10 pixels above the midpoint of the top edge and is
                // rotated together with the corners around the shape center.
                Point centerPoint = new Point((handle1.X + handle2.X) / 2, (handle1.Y + handle2.Y) / 2-10.0);

                double angle = _shapeRotate / 180 * System.Math.PI;
                Point rotateHandle1 = GraphicsHelper.RotatePoint(handle1, angle, shapeCenterPoint);
                Point rotateHandle2 = GraphicsHelper.RotatePoint(handle2, angle, shapeCenterPoint);
                Point rotateHandle3 = GraphicsHelper.RotatePoint(handle3, angle, shapeCenterPoint);
                Point rotateHandle4 = GraphicsHelper.RotatePoint(handle4, angle, shapeCenterPoint);
                Point rotateHandlecenter = GraphicsHelper.RotatePoint(centerPoint, angle, shapeCenterPoint);
                // Stored as top-left, top-right, bottom-right, bottom-left so consecutive entries
                // walk around the rectangle, then the rotate handle; Draw relies on this order.
                _importObjectHandlePoint.Clear();
                _importObjectHandlePoint.Add(rotateHandle1);
                _importObjectHandlePoint.Add(rotateHandle2);
                _importObjectHandlePoint.Add(rotateHandle4);
                _importObjectHandlePoint.Add(rotateHandle3);
                _importObjectHandlePoint.Add(rotateHandlecenter);
            }

            // The outline pass replaces the mixed mask in the result buffer in place.
            if (!IsFillColor) // 线条显示时,获取边缘
            {
                if (MaskCanvas != null && MaskCanvas.PreviewView != null && MaskCanvas.PreviewView.MaskModel != null)
                {
                    // 连动时，并且不是3D模式时，才有连动的显示效果
                    if (MaskCanvas.PreviewView.MaskModel.LinkAssetModeComboBoxIndex > 1 && !Apply3DProperty)
                    {
                        // In link mode outside 3D, the linked graph's pixels are passed as the
                        // highlight input.
                        GraphCalculate_MaskTools_Getboundary(height, width, _resultBuf.Buf, _resultBuf.Buf, _curLinkPixels.Buf);
                    }
                    else
                    {
                        GraphCalculate_MaskTools_Getboundary(height, width, _resultBuf.Buf, _resultBuf.Buf);
                    }

                }
            }
            return _resultBuf.Buf;
        }

        /// <summary>
        /// Wraps the union data as a 96-dpi Bgra32 bitmap with 4 bytes per pixel row stride;
        /// returns null on a zero-sized preview.
        /// </summary>
        private BitmapSource GetUnionImage()
        {
            var contentSize = GetPreviewContentSize();
            int width = (int)contentSize.Width;
            int height = (int)contentSize.Height;
            if (width == 0)
            {
                return null;
            }
            if (height == 0)
            {
                return null;
            }
            int stride = width * 4;
            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, GetUnionImageData(), stride);
        }

        /// <summary>
        /// True by default, showing the filled mask; false switches the union to the outline pass.
        /// </summary>
        public bool IsFillColor
        {
            get { return _isFillColor; }
            set { _isFillColor = value; }
        }

        /// <summary>
        /// Enables the 3D transform of the union and the pivot marker in Draw; it takes effect only
        /// when TdProp is set.
        /// </summary>
        public bool Apply3DProperty
        {
            get { return _apply3DProperty; }
            set { _apply3DProperty = value; }
        }

        /// <summary>
        /// Enables computing and drawing the import-object handles; needs TdProp, and Draw skips it
        /// when Apply3DProperty is on.
        /// </summary>
        public bool IsEditImportObject
        {
            get { return _isEditImportObject; }
            set { _isEditImportObject = value; }
        }

        /// <summary>
        /// Parameter source for the 3D and import-object values; when null, both of those passes
        /// are skipped.
        /// </summary>
        public IOperatorProperty TdProp
        {
            get { return _tdProp; }
            set { _tdProp = value; }
        }

        /// <summary>
        /// Working buffers: _curBuf holds each later graph's pixels, _resultBuf the running union,
        /// and _curLinkPixels the pixels of the linked graph.
        /// </summary>
        BufferSample _curBuf = new BufferSample();
        BufferSample _resultBuf = new BufferSample();

        BufferSample _curLinkPixels = new BufferSample();
    }
}
