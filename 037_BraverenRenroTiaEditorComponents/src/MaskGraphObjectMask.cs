/*
 * Edits a rectangular object mask on a preview canvas and keeps it in step with an operator's
 * keyframed parameters. The rectangle is held as four canvas corners in top-left, top-right,
 * bottom-right, bottom-left order. CalcPosAndSize turns those corners into a center offset and a
 * size, both as fractions of the preview content size, and GetPathPoint turns them into path
 * points relative to that position and size. AsynToProperty writes these values, the rotation and
 * the object style settings as keyframes; GetParameterFromIOP reads them back and GetActualPoint
 * rebuilds the canvas corners. Rotation is kept separately in degrees, and
 * GetActualPointAfterRotate applies it to copies of the corners for drawing, handles and hit
 * tests, while the mask itself is a bitmap made by a native routine from a packed parameter block.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using System.Runtime.InteropServices;

#endregion

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Callers create it from the drag-start corner and stretch it through MoveHandleTo while
    /// IsCompleteGraph is false. They then call FinishCreate, after which drags use the
    /// rotation-aware resize path.
    /// </summary>
    internal class MaskGraphObjectMask : MaskGraphBase
    {


        #region data members

        /// <summary>
        /// Offset of the rectangle's center from the canvas center, as a fraction of the preview
        /// content width. CalcPosAndSize rounds it to three decimals, and AsynToProperty stores it
        /// times 100.
        /// </summary>
        private double _positionX;
        /// <summary>
        /// Same offset on the vertical axis, positive downwards as on the canvas. The stored
        /// property has the opposite sign, so AsynToProperty and GetParameterFromIOP both negate
        /// it.
        /// </summary>
        private double _positionY;
        /// <summary>
        /// Width as a fraction of the preview content width. The initial 1 means the full width and
        /// matches the property default of 100 used in GetParameterFromIOP.
        /// </summary>
        private double _sizeX = 1;
        /// <summary>
        /// Height as a fraction of the preview content height, with the same default and scaling as
        /// the width.
        /// </summary>
        private double _sizeY = 1;
        /// <summary>
        /// Rotation in degrees, kept with the opposite sign to the property.
        /// GetActualPointAfterRotate converts it to radians and rotates by its negative around the
        /// rectangle's center.
        /// </summary>
        private double _rotate;
        /// <summary>
        /// Feather amount, read from an Int32 property and passed to the native renderer truncated
        /// to int.
        /// </summary>
        private double _feather;
        /// <summary>
        /// Absolute lower bound, in canvas units, for the rectangle's width and height while a
        /// corner is dragged.
        /// </summary>
        private const double _minRectangleSize = 2;
        /// <summary>
        /// Relative lower bound as a share of the preview size; the larger of this times the
        /// preview dimension and _minRectangleSize is used. For example, a 1280-wide preview gives
        /// 12.8, and a 150-wide one gives 2.
        /// </summary>
        private const double _minRectangleSizeRatio = 0.01;

        /// <summary>
        /// Corner points relative to the current position and size, produced by
        /// GraphicsHelper.ConvertToPercentPoint. This is the form saved in the path parameter, and
        /// it does not depend on the canvas size.
        /// </summary>
        private List<Point> _pathPointList = new List<Point>();
        /// <summary>
        /// The four corners in canvas coordinates before rotation, in top-left, top-right,
        /// bottom-right, bottom-left order. Many methods index 0 and 2 as opposite corners, so both
        /// this order and the count of four must hold.
        /// </summary>
        private List<Point> _actualPointList = new List<Point>();

        private int _objectType;
        private int _objectStyle;
        private int _objectBlur;
        /// <summary>
        /// Object size and opacity start at 100; GetParameterFromIOP overwrites both with the
        /// property values and gives no default.
        /// </summary>
        private double _objectSize = 100;
        private double _objectOpacity = 100;
        private double _borderWidth;
        private int _borderSoftness;
        private RGB _objectFill = new RGB(0, 0, 0);
        private RGB _borderColor = new RGB(0, 0, 0);
        /// <summary>
        /// Last bitmap rendered by DrawObjectMask, replaced on every draw.
        /// </summary>
        private BitmapSource _objectMaskImage;

        #endregion

        #region external interface

        /// <summary>
        /// Fixed corner used as the anchor while the rectangle is being created.
        /// MoveHandleToWhenCreate builds the rectangle between this point and the dragged point, so
        /// it must be set before the first creation drag.
        /// </summary>
        private Point _mouseDownPoint;

        public Point MouseDownPoint
        {
            get { return _mouseDownPoint; }
            set
            {
                if (_mouseDownPoint != value)
                {
                    _mouseDownPoint = value;
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy. Changes made through it alter the stored
        /// corners without updating position, size or the property.
        /// </summary>
        public List<Point> ActualPointList
        {
            get { return _actualPointList; }
        }

        #endregion

        #region dll

        /// <summary>
        /// Native renderer whose output buffer pFeatherData is read back afterwards as the mask
        /// image. GetFeatherImage passes the image height as nRows and the width as nCols, and
        /// sizes the buffer at four bytes per pixel.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_MaskTools_SurroundFeather(int nRows,
            int nCols,
            int graphMode,
            byte[] pData,
            byte[] pFeatherData,
            bool isFilled,
            int nImageRows,
            int nImageCols,
            byte[] pInImageData);

        #endregion

        #region Implementation

        /// <summary>
        /// Builds an axis-aligned rectangle from the given edges in canvas coordinates and stores
        /// the operator, its duration and the start time. It then derives position, size and path
        /// and writes them all to the operator. The first GetPathPoint runs with the initial
        /// position 0 and size 1; AsynToProperty recomputes the path through PathToArray after
        /// CalcPosAndSize has set the real values.
        /// </summary>
        public MaskGraphObjectMask(DrawingCanvasBase parent, double left, double top, double right, double bottom, IOperatorProperty iop, MTime position, MTime duration, int objectType)
            : base(parent)
        {
            _iop = iop;
            _iop.Duration = duration;
            _position = position;
            _effectDuration = duration;

            _objectType = objectType;
            _actualPointList.Clear();
            _actualPointList.Add(new Point(left, top));
            _actualPointList.Add(new Point(right, top));
            _actualPointList.Add(new Point(right, bottom));
            _actualPointList.Add(new Point(left, bottom));

            GetPathPoint();
            CalcPosAndSize();
            AsynToProperty();
        }

        /// <summary>
        /// Writes the current state as one ModifyKeyframe action per parameter, each a keyframe at
        /// _position with relative time and linear interpolation. All actions go out in a single
        /// ModifyOperator call, whose result replaces _iop. Fractions are scaled to percent, and
        /// the Y position and rotation are negated, so a center 0.25 of the preview below the
        /// canvas center is stored as -25. GetParameterFromIOP undoes each conversion.
        /// </summary>
        public override void AsynToProperty()
        {
            // The preview size is saved with the mask so the values are tied to the view they were
            // measured in; below, it is truncated to whole units.
            Size previewSize = GetPreviewContentSize();
            IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
            var actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction opInterAction;

            //position X
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionXID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _positionX * 100), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //position Y
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_PositionYID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_positionY * 100), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //size X
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeXID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeX * 100), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //size Y
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_SizeYID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _sizeY * 100), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //rotate
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_RotateID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, -_rotate), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //feather
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_FeatherID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, Convert.ToInt32(_feather)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //_pathData
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_PathID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<byte[]>(ParameterType.Binary, PathToArray()), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            // The path keyframe gets its bytes from PathToArray, which first rebuilds the path
            // points from the current corners, position and size.
            actions.Add(opInterAction);

            //Complete
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_CompleteID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, Convert.ToInt32(IsCompleteGraph)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            // Booleans are stored as Int32 0 or 1. GetParameterFromIOP converts them back with
            // Convert.ToBoolean, so any nonzero value reads as true.
            actions.Add(opInterAction);

            //IsDisplayEffect
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_IsDisplayEffect,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, Convert.ToInt32(IsDisplayEffect)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //view width
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewWidthID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, (Int32)(previewSize.Width)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            //view height
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = EffectGuidParameterIDs.MaskParameterID_ViewHeightID,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, (Int32)(previewSize.Height)), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            // The object mask settings from here on are stored as they are, without scaling or
            // sign changes.
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskType,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _objectType), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskStyle,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _objectStyle), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskSize,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _objectSize), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskBlur,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _objectBlur), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskOpacity,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _objectOpacity), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            // Fill and border colors are split into separate red, green and blue parameters.
            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskFillR,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _objectFill.Red), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskFillG,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _objectFill.Green), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskFillB,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _objectFill.Blue), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskBorderWidth,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, _borderWidth), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskBorderR,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _borderColor.Red), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskBorderG,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _borderColor.Green), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskBorderB,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _borderColor.Blue), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            opInterAction = new OperatorInterpolationAction
            {
                type = OperatorInterpolationActionType.ModifyKeyframe,
                ParameterID = OperatorIDs.MaskGraphCommonID_ObjectMaskBorderSoftness,
                key = new Keyframe(new ParameterPoint(new TypedParameterValue<Int32>(ParameterType.Time, _borderSoftness), _position) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE }, null, InterpolationTypes.Linear, TimeInterpolation.EaseInOutAtKey)
            };
            actions.Add(opInterAction);

            _iop = helper.ModifyOperator(IOP, actions.ToArray(), MTime.Zero, true);
        }

        //Draw graph
        public override void Draw(DrawingContext drawingContext)
        {
            // Only the rendered mask is requested here; DrawObjectMask also adds the frame and
            // handles when the graph is selected.
            DrawObjectMask(drawingContext);
        }

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Corners are rebuilt from the size-independent path, so the rectangle keeps its place
            // relative to the preview when the canvas is resized.
            UpdateGraph();
        }

        public override void UpdateGraph()
        {
            // GetActualPoint must run before RefreshDrawing, because drawing, handles and hit
            // tests all read _actualPointList.
            GetActualPoint();
            RefreshDrawing();
        }

        /// <summary>
        /// Inverse of AsynToProperty: percent values are divided by 100, and the Y position and
        /// rotation are negated. For example, a stored PositionY of -25 gives _positionY 0.25. When
        /// the operator has no value, size falls back to 100, the display flag to 1, and type and
        /// style to 0.
        /// </summary>
        protected override void GetParameterFromIOP()
        {
            _positionX = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionXID) / 100.0;
            _positionY = -GetValue<double>(EffectGuidParameterIDs.MaskParameterID_PositionYID) / 100.0;
            _sizeX = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeXID, 100) / 100.0;
            _sizeY = GetValue<double>(EffectGuidParameterIDs.MaskParameterID_SizeYID, 100) / 100.0;
            _rotate = -GetValue<double>(EffectGuidParameterIDs.MaskParameterID_RotateID);
            _feather = GetValue<Int32>(EffectGuidParameterIDs.MaskParameterID_FeatherID);

            IsCompleteGraph = Convert.ToBoolean(GetValue<Int32>(EffectGuidParameterIDs.MaskParameterID_CompleteID));
            IsDisplayEffect = Convert.ToBoolean(GetValue<Int32>(OperatorIDs.MaskGraphCommonID_IsDisplayEffect, 1));
            _objectType = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskType, 0);
            _objectStyle = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskStyle, 0);
            _objectSize = GetValue<double>(OperatorIDs.MaskGraphCommonID_ObjectMaskSize);
            _objectBlur = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskBlur);
            _objectOpacity = GetValue<double>(OperatorIDs.MaskGraphCommonID_ObjectMaskOpacity);
            _borderWidth = GetValue<double>(OperatorIDs.MaskGraphCommonID_ObjectMaskBorderWidth);
            _borderSoftness = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskBorderSoftness);
            _objectFill.Red = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskFillR);
            _objectFill.Green = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskFillG);
            _objectFill.Blue = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskFillB);
            _borderColor.Red = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskBorderR);
            _borderColor.Green = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskBorderG);
            _borderColor.Blue = GetValue<Int32>(OperatorIDs.MaskGraphCommonID_ObjectMaskBorderB);

            // Position and size are read before the path so that GetActualPoint converts the path
            // points with matching values. A null or empty path array keeps the existing path
            // points.
            var array = GetValue<byte[]>(EffectGuidParameterIDs.MaskParameterID_PathID);
            ArrayToPath(array);
            
            GetActualPoint();
        }

        /// <summary>
        /// Even-odd ray test against the rotated corners: a horizontal ray to the right of the
        /// point toggles oddNodes at each edge it crosses. A point on a vertex, or exactly on a
        /// crossing, counts as inside. With an empty corner list the loop does not run and the
        /// result is false.
        /// </summary>
        public override bool Contains(Point point)
        {
            double x = point.X;
            double y = point.Y;
            bool oddNodes = false;
            var actualPointTmp = GetActualPointAfterRotate();
            // j trails i by one and starts at the last corner, so each pass tests the edge between
            // consecutive corners, including the closing edge.
            for (int i = 0, j = actualPointTmp.Count - 1; i < actualPointTmp.Count; i++)
            {
                double x1 = actualPointTmp[i].X, y1 = actualPointTmp[i].Y;
                double x2 = actualPointTmp[j].X, y2 = actualPointTmp[j].Y;
                if ((x1 == x && y1 == y) || (x2 == x && y2 == y))
                {
                    return true;
                }

                // The half-open test counts an endpoint lying exactly at height y only once. It
                // also ensures y1 and y2 differ, so the division below is never by zero.
                if ((y1 < y && y2 >= y) || (y1 >= y && y2 < y))
                {
                  // x0 is where the edge crosses the horizontal line through the point; for
                  // example, the edge (0,0)-(10,10) at y 4 gives x0 4.
                  double x0 =x1+(y-y1)*(x2-x1)/(y2-y1);
                    if (x0 == x)
                    {
                        return true;
                    }
                    if (x0 > x)
                    {
                        oddNodes = !oddNodes;
                    }
                }
                j = i;
            }
            return oddNodes;
        }

        /// <summary>
        /// Four corner handles plus one rotate handle; MakeHitTest and DrawRect walk handle numbers
        /// 1 through this count.
        /// </summary>
        public override int HandleCount
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Corner handles are the rotated corners, so they follow the drawn frame. Any number
        /// without a case returns the origin, and four corners must be present.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            var actualPointTmp = GetActualPointAfterRotate();
            Point leftUpPoint = actualPointTmp[0];
            Point rightUpPoint = actualPointTmp[1];
            Point rightBottomPoint = actualPointTmp[2];
            Point leftBottomPoint = actualPointTmp[3];

            var graphHandleNumber = (GraphHandleNumber)handleNumber;
            switch (graphHandleNumber)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    return leftUpPoint;
                case GraphHandleNumber.Graph_TopRight:
                    return rightUpPoint;
                case GraphHandleNumber.Graph_BottomRight:
                    return rightBottomPoint;
                case GraphHandleNumber.Graph_BottomLeft:
                    return leftBottomPoint;
                case GraphHandleNumber.Graph_Rotate:
                    {
                        // The rotate handle sits 10 units outward from the top edge's midpoint, on
                        // the line from the center through that midpoint. For corners (0,0),
                        // (100,0), (100,50): the midpoint is (50,0), the center is (50,25), the
                        // unit vector is (0,-1), and the handle lands at (50,-10).
                        var rotateTopPoint = new Point((leftUpPoint.X + rightUpPoint.X) / 2, (leftUpPoint.Y + rightUpPoint.Y) / 2);
                        var rotateMiddlePoint = new Point((leftUpPoint.X + rightBottomPoint.X) / 2, (leftUpPoint.Y + rightBottomPoint.Y) / 2);
                        Vector rotateVector = rotateTopPoint - rotateMiddlePoint;
                        rotateVector.Normalize();
                        rotateVector.X *= 10;
                        rotateVector.Y *= 10;

                        return rotateTopPoint + rotateVector;
                    }
                default:
                    return new Point(0, 0);
            }
        }

        /// <summary>
        /// Handles are tested before the body, so a handle over the rectangle takes precedence. A
        /// handle hit reports Graph_Segment with its number, a hit inside reports Graph_Body, and
        /// anything else reports Graph_None.
        /// </summary>
        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            BraverenDrawHitResultStruct hitResult = new BraverenDrawHitResultStruct();
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    Rect r = GetHandleRectangle(i);
                    if (r.Contains(point))
                    {
                        hitResult.Result = HitResult.Graph_Segment;
                        hitResult.HitHandleNumber = i;
                        return hitResult;
                    }
                }
            }

            if (Contains(point))
            {
                hitResult.Result = HitResult.Graph_Body;
                return hitResult;
            }

            return new BraverenDrawHitResultStruct { Result = HitResult.Graph_None, };
        }

        /// <summary>
        /// Shifts the unrotated corners by the delta, then recomputes position and size before
        /// AsynToProperty, so the saved values match the new place. The path points themselves are
        /// rebuilt inside AsynToProperty.
        /// </summary>
        public override void Move(double deltaX, double deltaY)
        {            
            for (int i = 0; i < _actualPointList.Count; i++)
            {
                _actualPointList[i] = new Point(_actualPointList[i].X + deltaX, _actualPointList[i].Y + deltaY);	
            }

            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Resizes the rectangle during creation, keeping it axis-aligned between the dragged point
        /// and MouseDownPoint as the opposite corner. Only handle numbers 1 to 4 are accepted;
        /// others return null with no change. It always returns null and leaves handleNumber as it
        /// was.
        /// </summary>
        public GraphBase MoveHandleToWhenCreate(Point p, ref int handleNumber)
        {
            if (handleNumber <= 0 || handleNumber >= 5)
            {
                return null;
            }

            var handle = (GraphHandleNumber)handleNumber;
            Size ps = GetPreviewContentSize();
            // The minimum size is the larger of 1% of the preview and _minRectangleSize; for
            // example, a 640 x 360 preview gives 6.4 by 3.6.
            var minRectangleWidthFinal = _minRectangleSizeRatio * ps.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * ps.Width;
            var minRectangleHeightFinal = _minRectangleSizeRatio * ps.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * ps.Height;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft :
                    {
                        // The top-left point is clamped to lie at least the minimum to the left of
                        // and above the anchor, so the drag can neither flip nor collapse the
                        // rectangle. For example, anchor (200,200) and point (198,150) with a
                        // minimum width of 6.4 give (193.6,150).
                        if (p.X > _mouseDownPoint.X - minRectangleWidthFinal)
                        {
                            p.X = _mouseDownPoint.X - minRectangleWidthFinal;
                        }

                        if (p.Y > _mouseDownPoint.Y - minRectangleHeightFinal)
                        {
                            p.Y = _mouseDownPoint.Y - minRectangleHeightFinal;
                        }

                        var _tl = p;
                        var _br = _mouseDownPoint;
                        var _tr = new Point(_br.X, _tl.Y);
                        var _bl = new Point(_tl.X, _br.Y);

                        _actualPointList.Clear();
                        _actualPointList.Add(_tl);
                        _actualPointList.Add(_tr);
                        _actualPointList.Add(_br);
                        _actualPointList.Add(_bl);

                        GetPathPoint();
                        CalcPosAndSize();
                    }
                    break;

                // Mirrored clamps keep the point to the right of and above the anchor, which is
                // the bottom-left corner.
                case GraphHandleNumber.Graph_TopRight :
                    {
                        if (p.X < _mouseDownPoint.X + minRectangleWidthFinal)
                        {
                            p.X = _mouseDownPoint.X + minRectangleWidthFinal;
                        }
                        if (p.Y > _mouseDownPoint.Y - minRectangleHeightFinal)
                        {
                            p.Y = _mouseDownPoint.Y - minRectangleHeightFinal;
                        }
                        var _tr = p;
                        var _bl = _mouseDownPoint;
                        var _tl = new Point(_bl.X, _tr.Y);
                        var _br = new Point(_tr.X, _bl.Y);

                        _actualPointList.Clear();
                        _actualPointList.Add(_tl);
                        _actualPointList.Add(_tr);
                        _actualPointList.Add(_br);
                        _actualPointList.Add(_bl);

                        GetPathPoint();
                        CalcPosAndSize();
                    }
                    break;

                // Here the point must be to the right of and below the anchor, which is the
                // top-left corner.
                case GraphHandleNumber.Graph_BottomRight :
                    {
                        if (p.X < _mouseDownPoint.X + minRectangleWidthFinal)
                        {
                            p.X = _mouseDownPoint.X + minRectangleWidthFinal;
                        }
                        if (p.Y < _mouseDownPoint.Y + minRectangleHeightFinal)
                        {
                            p.Y = _mouseDownPoint.Y + minRectangleHeightFinal;
                        }
                        var _br = p;
                        var _tl = _mouseDownPoint;
                        var _tr = new Point(_br.X, _tl.Y);
                        var _bl = new Point(_tl.X, _br.Y);
                        _actualPointList.Clear();
                        _actualPointList.Add(_tl);
                        _actualPointList.Add(_tr);
                        _actualPointList.Add(_br);
                        _actualPointList.Add(_bl);

                        GetPathPoint();
                        CalcPosAndSize();
                    }
                    break;

                // Here the point must be to the left of and below the anchor, which is the
                // top-right corner.
                case GraphHandleNumber.Graph_BottomLeft :
                    {
                        if (p.X > _mouseDownPoint.X - minRectangleWidthFinal)
                        {
                            p.X = _mouseDownPoint.X - minRectangleWidthFinal;
                        }
                        if (p.Y < _mouseDownPoint.Y + minRectangleHeightFinal)
                        {
                            p.Y = _mouseDownPoint.Y + minRectangleHeightFinal;
                        }
                        var _bl = p;
                        var _tr = _mouseDownPoint;

                        var _tl = new Point(_bl.X, _tr.Y);
                        var _br = new Point(_tr.X, _bl.Y);

                        _actualPointList.Clear();
                        _actualPointList.Add(_tl);
                        _actualPointList.Add(_tr);
                        _actualPointList.Add(_br);
                        _actualPointList.Add(_bl);

                        // AsynToProperty below rebuilds the path points through PathToArray, after
                        // this call has set position and size.
                        CalcPosAndSize();
                    }
                    break;
                default:
                    break;
            }

            // Every accepted handle ends by writing the new geometry to the operator and
            // redrawing.
            AsynToProperty();
            RefreshDrawing();
            return null;
        }

        /// <summary>
        /// Once the graph is complete, corner handles resize the rotated rectangle through
        /// MaskGraphicsHelper and the rotate handle changes only the angle. Before that, it defers
        /// to the creation logic. Handle 0 moves the whole shape and treats the point as an offset,
        /// not a position.
        /// </summary>
        public override GraphBase MoveHandleTo(Point point, ref int handleNumber)
        {
            //if not complete, move as when creating
            if (!IsCompleteGraph)
            {
                return MoveHandleToWhenCreate(point, ref handleNumber);
            }

            double angle = _rotate / 180.0 * Math.PI;

            var handle = (GraphHandleNumber)handleNumber;
            Size ps = GetPreviewContentSize();

            // Center of the unrotated rectangle, the midpoint of the top-left and bottom-right
            // corners; GetActualPointAfterRotate rotates around the same point.
            Point editCenter = new Point(
                (_actualPointList[0].X + _actualPointList[2].X) / 2,
                (_actualPointList[0].Y + _actualPointList[2].Y) / 2);

            if( handleNumber == 0 )
            {
                // The point's coordinates are passed to Move as deltaX and deltaY.
                Move(point.X, point.Y);
                return null;
            }

            // Corner edits start from the rotated corners, so the dragged point is compared with
            // what is shown on screen.
            var actualPointTmp = GetActualPointAfterRotate();
            Point _tl = actualPointTmp[0];
            Point _tr = actualPointTmp[1];
            Point _br = actualPointTmp[2];
            Point _bl = actualPointTmp[3];

            var minRectangleWidthFinal = _minRectangleSizeRatio * ps.Width < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * ps.Width;
            var minRectangleHeightFinal = _minRectangleSizeRatio * ps.Height < _minRectangleSize ? _minRectangleSize : _minRectangleSizeRatio * ps.Height;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft :
                {
                    _tl = point;
                    // Each corner case uses the diagonally opposite corner as the limit reference
                    // and passes the minimum sizes and the angle. It then rebuilds the other
                    // corners, applies AspectRatio, and stores all four.
                    MaskGraphicsHelper.GetLimitPoint(ref _tl, _br, editCenter, angle, minRectangleWidthFinal, minRectangleHeightFinal, handle);
                    MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref _tl, ref _tr, ref _br, ref _bl);

                    //get proportion point
                    MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref _tl, ref _tr, ref _br, ref _bl);
                    SetPoint(_tl, _tr, _br, _bl, handle);
                    CalcPosAndSize();

                }
                    break;

                case GraphHandleNumber.Graph_TopRight :
                    {
                        _tr = point;
                        MaskGraphicsHelper.GetLimitPoint(ref _tr, _bl, editCenter, angle, minRectangleWidthFinal, minRectangleHeightFinal, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref _tl, ref _tr, ref _br, ref _bl);

                        //get proportion point
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref _tl, ref _tr, ref _br, ref _bl);
                        SetPoint(_tl, _tr, _br, _bl, handle);
                        CalcPosAndSize();
                    }
                    break;

                case GraphHandleNumber.Graph_BottomRight :
                    {
                        _br = point;
                        MaskGraphicsHelper.GetLimitPoint(ref _br, _tl, editCenter, angle, minRectangleWidthFinal, minRectangleHeightFinal, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref _tl, ref _tr, ref _br, ref _bl);

                        //get proportion point
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref _tl, ref _tr, ref _br, ref _bl);
                        SetPoint(_tl, _tr, _br, _bl, handle);
                        CalcPosAndSize();
                    }
                    break;

                case GraphHandleNumber.Graph_BottomLeft :
                    {
                        _bl = point;
                        MaskGraphicsHelper.GetLimitPoint(ref _bl, _tr, editCenter, angle, minRectangleWidthFinal, minRectangleHeightFinal, handle);
                        MaskGraphicsHelper.GetResizeRectFrame(handle, angle, ref _tl, ref _tr, ref _br, ref _bl);

                        //get proportion point
                        MaskGraphicsHelper.GetAspectPoint(handle, AspectRatio, angle, ref _tl, ref _tr, ref _br, ref _bl);
                        SetPoint(_tl, _tr, _br, _bl, handle);
                        CalcPosAndSize();
                    }
                    break;

                case GraphHandleNumber.Graph_Rotate :
                    // Only the angle changes; the corners and center stay, and the new value is
                    // written below.
                    _rotate = GraphicsHelper.GetGraphRotate(point, editCenter, _rotate);
                    break;
            }

            // Reached for every handle, including numbers with no case, so the operator is
            // rewritten even when nothing changed.
            AsynToProperty();
            RefreshDrawing();
         return null;
        }

        /// <summary>
        /// Corners map to diagonal resize cursors: 45 degrees for top-left and bottom-right, 135
        /// for the other two. Each angle is turned by the negated rotation so the arrow follows the
        /// rotated frame. A handle without a case uses angle 0, giving -_rotate.
        /// </summary>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            var handle = (GraphHandleNumber)handleNumber;
            double angle = 0;

            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    angle = 45;
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    angle = 135;
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    angle = 45;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    angle = 135;
                    break;
                case GraphHandleNumber.Graph_Rotate:
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
          }
            return SequenceHelper.GetResizeCursor(-_rotate + angle);
        }

        /// <summary>
        /// Copies out the internal values: fractions of the preview size, Y positive downwards, and
        /// rotation with the sign used in this class rather than the property's.
        /// </summary>
        public void GetGraphProperty(ref double positionX, ref double positionY, ref double sizeX, ref double sizeY, ref double rotate)
        {
            positionX = _positionX;
            positionY = _positionY;
            sizeX = _sizeX;
            sizeY = _sizeY;
            rotate = _rotate;
        }

        /// <summary> 绘制区域背景 </summary>
        private void DrawObjectMask(DrawingContext drawingContext)
        {
            // Nothing is drawn without a mask canvas or when the effect is hidden, and that
            // includes the frame and handles.
            if (MaskCanvas == null || !IsDisplayEffect)
            {
                return;
            }

            // The mask is rendered again on every draw, at the preview content size.
            _objectMaskImage = GetFeatherImage(false);
            double xOffset = 0;
            double yOffset = 0;
            GetSelectedGroupPosXY(ref xOffset, ref yOffset);

            Size ps = GetPreviewContentSize();
            // The bitmap is centered in the canvas and shifted by the group offset scaled to the
            // preview. For example, an 800 x 600 canvas with a 640 x 360 preview and zero offset
            // places it at (80,120).
            double x = (MaskCanvas.ActualWidth - ps.Width) / 2 - xOffset * ps.Width;
            double y = (MaskCanvas.ActualHeight - ps.Height) / 2 - yOffset * ps.Height;
            drawingContext.DrawImage(_objectMaskImage, new Rect(x, y, ps.Width, ps.Height));
            DrawRect(drawingContext);
        }

        /// <summary> 绘制矩形 </summary>
        private void DrawRect(DrawingContext drawingContext)
        {
            // Frame and handles appear only for the selected graph.
            if (!IsSelected)
            {
                return;
            }

            for (int i = 1; i <= HandleCount; ++i)
            {
                // Each handle, including the rotate handle, is drawn as a dot of radius 3 at its
                // position.
                drawingContext.DrawEllipse(_internalBrush, null, GetHandle(i), 3, 3);
            }

            //draw rect frame
            var actualPointTmp = GetActualPointAfterRotate();
            Pen linePen = new Pen(_internalBrush, 1);
            linePen.DashStyle = DashStyles.Dash;
            // The frame is one closed figure through the rotated corners, stroked with a dashed
            // 1-unit pen and no fill.
            StreamGeometry rectangleGeometry = new StreamGeometry();
            using (StreamGeometryContext sgc = rectangleGeometry.Open())
            {
                sgc.BeginFigure(actualPointTmp[0], true, true);

                PointCollection tmpPointCollection = new PointCollection();
                for (int i = 1; i < actualPointTmp.Count; ++i)
                {
                    tmpPointCollection.Add(actualPointTmp[i]);
                }
                sgc.PolyLineTo(tmpPointCollection, true, true);
            }
            drawingContext.DrawGeometry(null, linePen, rectangleGeometry);

            //draw top line
            Point middleTopPoint = new Point((actualPointTmp[0].X + actualPointTmp[1].X) / 2, (actualPointTmp[0].Y + actualPointTmp[1].Y) / 2);
            // A solid line links the top edge's midpoint to the rotate handle.
            drawingContext.DrawLine(new Pen(_internalBrush, 1), middleTopPoint, GetHandle((int)GraphHandleNumber.Graph_Rotate));
        }

        /// <summary>
        /// Stores the corners in the order the rest of the class indexes them by.
        /// </summary>
        private void SetPoint(Point tl, Point tr, Point br, Point bl, GraphHandleNumber handle)
        {
            _actualPointList.Clear();
            _actualPointList.Add(tl);
            _actualPointList.Add(tr);
            _actualPointList.Add(br);
            _actualPointList.Add(bl);
        }

        /// <summary>
        /// Ends creation: once IsCompleteGraph is set, MoveHandleTo uses the rotation-aware resize
        /// path. The flag is written to the operator together with the final geometry.
        /// </summary>
        public void FinishCreate()
        {
            IsCompleteGraph = true;
            CalcPosAndSize();
            AsynToProperty();
            RefreshDrawing();
        }

        /// <summary>
        /// Serializes four path points as single-precision X then Y, 8 bytes per point and 32 bytes
        /// in all, after refreshing them from the current corners. At least four corners are
        /// needed, and byte order follows BitConverter on the running machine.
        /// </summary>
        private byte[] PathToArray()
        {
            List<byte> byteList = new List<byte>();
            GetPathPoint();

            for (int i = 0; i < 4; ++i )
            {
                byteList.AddRange(BitConverter.GetBytes((float)_pathPointList[i].X));
                byteList.AddRange(BitConverter.GetBytes((float)_pathPointList[i].Y));
            }
            return byteList.ToArray();
        }

        /// <summary>
        /// Reads four points back from the first 32 bytes, in the layout PathToArray writes. A null
        /// or empty array keeps the current path, while a shorter nonempty one makes BitConverter
        /// throw.
        /// </summary>
        private void ArrayToPath(byte[] arr)
        {
            if (arr == null || arr.Length == 0)
            {
                return;
            }

            _pathPointList.Clear();
            int index = 0;
            for (int i = 0; i < 4; ++i )
            {
                _pathPointList.Add(new Point(BitConverter.ToSingle(arr, index), BitConverter.ToSingle(arr, index + 4)));
                index += 8;
            }
        }

        /// <summary>
        /// Derives position and size from the unrotated top-left and bottom-right corners, rounded
        /// to three decimals. With an 800 x 600 canvas, a 640 x 360 preview, top-left (300,200) and
        /// bottom-right (460,290), the center is (380,245), giving position (-0.031,-0.153) and
        /// size (0.25,0.25). MaskCanvas must exist, and a bottom-right corner left of or above
        /// top-left gives a negative size.
        /// </summary>
        private void CalcPosAndSize()
        {
            var center = new Point((_actualPointList[0].X + _actualPointList[2].X) / 2, (_actualPointList[0].Y + _actualPointList[2].Y) / 2);
            var tl = _actualPointList[0];
            var br = _actualPointList[2];
            var containerCenter = new Point(MaskCanvas.ActualWidth / 2, MaskCanvas.ActualHeight / 2);
            Size ps = GetPreviewContentSize();
            _positionX = Math.Round((center.X - containerCenter.X) / ps.Width, 3);
            _positionY = Math.Round((center.Y - containerCenter.Y) / ps.Height, 3);
            _sizeX = Math.Round((br.X - tl.X) / ps.Width, 3);
            _sizeY = Math.Round((br.Y - tl.Y) / ps.Height, 3);
        }

        /// <summary>
        /// Turns each canvas corner into preview content coordinates, then into a point relative to
        /// the current position and size. CalcPosAndSize must therefore run first for the result to
        /// match the rectangle.
        /// </summary>
        private void GetPathPoint()
        {
            _pathPointList.Clear();
            for (int i = 0; i < _actualPointList.Count; ++i)
            {
                Size ps = GetPreviewContentSize();
                Point tmp = ConvertCanvasToPreviewContent(false, _actualPointList[i]);
                Point p = GraphicsHelper.ConvertToPercentPoint(tmp, _positionX, _positionY, _sizeX, _sizeY, ps.Width, ps.Height);
                _pathPointList.Add(p);
            }
        }

        /// <summary>
        /// Inverse of GetPathPoint, using the current position and size. The corner list ends up
        /// with as many points as the path holds, so an empty path leaves it empty and the methods
        /// that index four corners would fail.
        /// </summary>
        private void GetActualPoint()
        {
            _actualPointList.Clear();
            for (int i = 0; i < _pathPointList.Count; ++i)
            {
                Size ps = GetPreviewContentSize();
                Point p = GraphicsHelper.ConvertToAxisPoint(_pathPointList[i], _positionX, _positionY, _sizeX, _sizeY, ps.Width, ps.Height);
                p = ConvertCanvasToPreviewContent(true, p);
                _actualPointList.Add(p);
            }
        }

        /// <summary>
        /// Returns rotated copies and leaves the stored corners unchanged. Points turn by -_rotate
        /// degrees around the midpoint of corners 0 and 2; if the list does not hold exactly four
        /// points, the origin is used as the center.
        /// </summary>
        public List<Point> GetActualPointAfterRotate()
        {
            List<Point> newPointList = new List<Point>();
            double angle = _rotate / 180.0 * Math.PI;
            double editCenterX = 0;
            double editCenterY = 0;
            if (_actualPointList.Count == 4)
            {
                editCenterX = (_actualPointList[0].X + _actualPointList[2].X) / 2;
                editCenterY = (_actualPointList[0].Y + _actualPointList[2].Y) / 2;
            }

            Point editCenter = new Point(editCenterX, editCenterY);
            for (int i = 0; i < _actualPointList.Count; ++i )
            {
                Point po = GraphicsHelper.RotatePoint(_actualPointList[i], -angle, editCenter);
                newPointList.Add(po);
            }

            return newPointList;
        }

        /// <summary>
        /// Renders the mask at the preview content size by packing all shape and style values into
        /// one byte block for the native routine, then wrapping the returned pixels as a 96 dpi
        /// Bgra32 bitmap. Returns null when the effect is hidden or when the preview size truncates
        /// to zero in either direction.
        /// </summary>
        public BitmapSource GetFeatherImage(bool isFilled = true)
        {
            if (!IsDisplayEffect)
            {
                return null;
            }

            Size ps = GetPreviewContentSize();
            int featherImgWidth = (int)ps.Width;
            int featherImgHeight = (int)ps.Height;

            if (featherImgWidth == 0 || featherImgHeight == 0)
            {
                return null;
            }

            // The order and widths of these fields form the block the native call receives: floats
            // for position, size, offsets, object size, opacity and border width, and ints for the
            // rest. Position and size go in as percent with Y negated, like the property, while
            // rotation is passed as stored and truncated.
            List<byte> originalData = new List<byte>();
            originalData.AddRange(BitConverter.GetBytes((float)(_positionX * 100)));
            originalData.AddRange(BitConverter.GetBytes((float)(-_positionY * 100)));
            originalData.AddRange(BitConverter.GetBytes((float)(_sizeX * 100)));
            originalData.AddRange(BitConverter.GetBytes((float)(_sizeY * 100)));
            originalData.AddRange(BitConverter.GetBytes((int)_rotate));
            originalData.AddRange(BitConverter.GetBytes((int)_feather));
            originalData.AddRange(BitConverter.GetBytes(featherImgWidth));
            originalData.AddRange(BitConverter.GetBytes(featherImgHeight));

            double offsetX = 0;
            double offsetY = 0;
            GetSelectedGroupPosXY(ref offsetX, ref offsetY);
            originalData.AddRange(BitConverter.GetBytes((float)(offsetX * 100)));
            originalData.AddRange(BitConverter.GetBytes((float)(offsetY * 100)));

            originalData.AddRange(BitConverter.GetBytes(_objectType));
            originalData.AddRange(BitConverter.GetBytes(_objectStyle));
            originalData.AddRange(BitConverter.GetBytes((float)_objectSize));
            originalData.AddRange(BitConverter.GetBytes(_objectBlur));
            originalData.AddRange(BitConverter.GetBytes((float)_objectOpacity));
            originalData.AddRange(BitConverter.GetBytes(_objectFill.Red));
            originalData.AddRange(BitConverter.GetBytes(_objectFill.Green));
            originalData.AddRange(BitConverter.GetBytes(_objectFill.Blue));
            originalData.AddRange(BitConverter.GetBytes((float)_borderWidth));
            originalData.AddRange(BitConverter.GetBytes(_borderColor.Red));
            originalData.AddRange(BitConverter.GetBytes(_borderColor.Green));
            originalData.AddRange(BitConverter.GetBytes(_borderColor.Blue));
            originalData.AddRange(BitConverter.GetBytes(_borderSoftness));

            // Four bytes per pixel; for example, 640 x 360 gives 921,600 bytes and a stride of
            // 2560.
            byte[] newData = new byte[featherImgWidth * featherImgHeight * 4];

            // Rows are the height and columns the width; the call uses mode 10, unfilled, with no
            // input image.
            GraphCalculate_MaskTools_SurroundFeather(featherImgHeight, featherImgWidth, 10, originalData.ToArray(), newData, false, 0, 0, null);

            int stride = featherImgWidth * 4;

            BitmapSource bitmap = BitmapSource.Create(featherImgWidth, featherImgHeight, 96, 96, PixelFormats.Bgra32, null, newData, stride);

            return bitmap;
        }

        #endregion
    }
}
