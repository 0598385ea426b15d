/*
 * Base for mask shapes on a drawing canvas: it holds the parent canvas, the operator property
 * (IOP) storing the shape's parameters, and the time position and duration at which those
 * parameters are read. SetEffect replaces these and then has the subclass re-parse the IOP and
 * redraw. The coordinate helpers convert between canvas pixels and fractions of the preview
 * content, which sits centered in the canvas and is shifted by the canvas position percentages
 * read in GetSelectedGroupPosXY. GetValue reads a parameter interpolated at the current position,
 * and GetSetAction builds a step keyframe at that same position.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// 绘制图元(Masking)
    /// </summary>
    internal abstract class MaskGraphBase : GraphBase
    {
        /// <summary>
        /// 绘制面板
        /// </summary>
        private DrawingCanvasBase _parentDrawingCanvas;

        /// <summary>
        /// 画面比例
        /// </summary>
        private double _aspectRatio;
        /// <summary>
        /// 标志位，指示该图形是否完整（用于右击标注无封闭图形时）
        /// 当右击标注时：
        /// 1. 对于封闭图形，会连接首尾两点，此标志位置为False
        /// 2. 对于开放图形，无任何处理，此标志位置为True
        /// </summary>
        private bool _isCompleteGraph;

        private bool _isInModifyMode;

        private bool _isInReplaceMode;

        private bool _isInAutoAdvanceMode;

        private bool _isDrawRectOnPoint;

        /// <summary>
        /// True by default; when false, GetRelativePoint and GetCoordinateOffset leave their
        /// arguments unchanged.
        /// </summary>
        private bool _isDisplayEffect = true;

        protected IOperatorProperty _iop;

        /// <summary>
        /// Time at which GetValue interpolates parameters and GetSetAction places keyframes; it
        /// changes only through SetEffect.
        /// </summary>
        protected MTime _position = (MTime)0.0;

        /// <summary>
        /// Starts at 1; SetEffect replaces it and also writes it into the operator's Duration.
        /// </summary>
        protected MTime _effectDuration = (MTime)1.0;

        private bool _isNeedResetWorkImg;
        #region 构造函数
        public MaskGraphBase(DrawingCanvasBase parent)
        {
            this._parentDrawingCanvas = parent;
        }
        #endregion

        #region 属性
        public DrawingCanvasBase ParentDrawingCanvas
        {
            get { return this._parentDrawingCanvas; }
        }

        /// <summary>
        /// Null when the parent canvas is another kind of DrawingCanvasBase.
        /// </summary>
        public MaskDrawingCanvas MaskCanvas
        {
            get { return this._parentDrawingCanvas as MaskDrawingCanvas; }
        }
        public double AspectRatio
        {
            get
            {
                return this._aspectRatio;
            }
            set
            {
                // Assigns only when the value differs; like the other setters here, it raises no
                // change notification.
                if (_aspectRatio != value)
                {
                    _aspectRatio = value;
                }
            }
        }
        public bool IsCompleteGraph
        {
            get
            {
                return this._isCompleteGraph;
            }
            set
            {
                if (_isCompleteGraph != value)
                {
                    _isCompleteGraph = value;
                }
            }
        }
        public bool IsInModifyMode
        {
            get
            {
                return this._isInModifyMode;
            }
            set
            {
                if (_isInModifyMode != value)
                {
                    _isInModifyMode = value;
                }
            }
        }
        public bool IsInReplaceMode
        {
            get
            {
                return this._isInReplaceMode;
            }
            set
            {
                if (_isInReplaceMode != value)
                {
                    _isInReplaceMode = value;
                }
            }
        }
        public bool IsInAutoAdvanceMode
        {
            get
            {
                return this._isInAutoAdvanceMode;
            }
            set
            {
                if (_isInAutoAdvanceMode != value)
                {
                    _isInAutoAdvanceMode = value;
                }
            }
        }

        public bool IsDrawRectOnPoint
        {
            get { return _isDrawRectOnPoint; }
            set
            {
                if (_isDrawRectOnPoint != value)
                {
                    _isDrawRectOnPoint = value;
                }
            }
        }

        public bool IsDisplayEffect
        {
            get { return _isDisplayEffect; }
            set
            {
                if (_isDisplayEffect != value)
                {
                    _isDisplayEffect = value;
                }
            }
        }

        public bool IsNeedResetWorkImg
        {
            get { return _isNeedResetWorkImg; }
            set
            {
                if (_isNeedResetWorkImg != value)
                {
                    _isNeedResetWorkImg = value;
                }
            }
        }

        /// <summary>
        /// 绘制图元的IOP
        /// </summary>
        public IOperatorProperty IOP
        {
            get
            {
                return _iop;
            }
            set
            {
                if (_iop != value)
                {
                    _iop = value;
                }
            }
        }

        /// <summary>
        /// 图元位置
        /// </summary>
        public MTime Position
        {
            get
            {
                return this._position;
            }
        }

        /// <summary>
        /// 图元长度
        /// </summary>
        public MTime EffectDuration
        {
            get
            {
                return this._effectDuration;
            }
        }
        #endregion

        /// <summary>
        /// 绘制图元
        /// </summary>
        /// <param name="iop"></param>
        /// <param name="position"></param>
        /// <param name="duration"></param>
        /// <param name="forceSet">是否强制重绘</param>
        public void SetEffect(IOperatorProperty iop, MTime position, MTime duration, bool forceSet = false)
        {
            // forceSet redraws even when nothing differs; otherwise any change of operator,
            // position or duration counts.
            bool isChanged = forceSet || _iop != iop || _position != position || _effectDuration != duration;
            if (isChanged)
            {
                _iop = iop;
                // The duration is written into the operator itself as well as kept here, so iop
                // must not be null when a change is detected.
                _iop.Duration = duration;
                _position = position;
                _effectDuration = duration;

                // Parameters are parsed before redrawing so RefreshDrawing sees the new operator's
                // values.
                this.GetParameterFromIOP();
                this.RefreshDrawing();
            }
        }

        /// <summary>
        /// 解析图元参数
        /// </summary>
        protected virtual void GetParameterFromIOP() { }

        /// <summary>
        /// 将当前图元信息同步至IOP
        /// </summary>
        public virtual void AsynToProperty() { }

        /// <summary>
        /// 刷新显示
        /// </summary>
        public virtual void UpdateGraph() { }

        /// <summary>
        /// 鼠标坐标转预览窗坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="Width"></param>
        /// <param name="Height"></param>
        /// <returns></returns>
        public Point ConvertPoint(Point pt, double Width, double Height, double SizeX = 1.0, double SizeY = 1.0, double posX = 0.0, double posY = 0.0)
        {
            double groupPosX = 0;
            double groupPosY = 0;
            // The group offsets are fractions (canvas position percentages divided by 100) and
            // stay 0 when there is no mask canvas.
            this.GetSelectedGroupPosXY(ref groupPosX, ref groupPosY);
            pt.X = pt.X - groupPosX;
            pt.Y = pt.Y - groupPosY;
            Point result = GraphicsHelper.ConvertToAxisPoint(pt, posX, posY, SizeX, SizeY, Width, Height);
            // Adds the margin around the centered preview content, giving a point in canvas
            // coordinates.
            result = this.ConvertCanvasToPreviewContent(true, result);
            return result;
        }

        /// <summary>
        /// UI图形转换至IOP点位
        /// </summary>
        public Point ConvertPointBack(Point pt)
        {
            double groupPosX = 0;
            double groupPosY = 0;
            this.GetSelectedGroupPosXY(ref groupPosX, ref groupPosY);
            var canvasSize = GetPreviewContentSize();
            // Works back from ConvertPoint's direction: remove the centering margin, add the group
            // offset scaled to pixels, then express the point relative to the full preview content
            // size.
            var result = this.ConvertCanvasToPreviewContent(false, pt);
            result.X = result.X + groupPosX * canvasSize.Width;
            result.Y = result.Y + groupPosY * canvasSize.Height;

            result = GraphicsHelper.ConvertToPercentPoint(result, 0.0, 0.0, 1.0, 1.0, canvasSize.Width, canvasSize.Height);
            return result;
        }

        public Size GetPreviewContentSize()
        {
            // Reads the preview element size through MaskCanvas, so it needs a mask canvas with a
            // PreviewView.
            return new Size(MaskCanvas.PreviewView.PreviewUIElementWidth, MaskCanvas.PreviewView.PreviewUIElementHeight);
        }

        public void CalcRadiusPercentList(
            List<double> axisXList, List<double> axisYList, ref List<double> percentXList, ref List<double> percentYList,
            double sizeX, double sizeY)
        {
            var canvasSize = GetPreviewContentSize();
            double canvasWidth = canvasSize.Width * sizeX;
            double canvasHeight = canvasSize.Height * sizeY;

            percentXList.Clear();
            percentYList.Clear();
            // Loops over axisXList's count and reads axisYList at the same index, so both input
            // lists must be at least that long; outputs are cleared first. Example: content width
            // 640 and sizeX 0.5 give 320, so an X of 160 becomes 0.5.
            for (int i = 0; i < axisXList.Count; i++)
            {
                percentXList.Add(axisXList[i] / canvasWidth);
                percentYList.Add(axisYList[i] / canvasHeight);
            }
        }

        public Point ConvertCanvasToPreviewContent(bool isReverse, Point point)
        {
            var canvasSize = GetPreviewContentSize();
            if (isReverse)
            {
                // The preview content is centered, so each side's margin is half the size
                // difference: canvas width 800 and content width 640 give 80, added here and
                // subtracted in the other branch.
                point.X = point.X + (MaskCanvas.ActualWidth - canvasSize.Width) / 2;
                point.Y = point.Y + (MaskCanvas.ActualHeight - canvasSize.Height) / 2;
            }
            else
            {
                point.X = point.X - (MaskCanvas.ActualWidth - canvasSize.Width) / 2;
                point.Y = point.Y - (MaskCanvas.ActualHeight - canvasSize.Height) / 2;
            }
            return point;
        }


        protected void GetRelativePoint(ref Point pt)
        {
            // Without a mask canvas, or with the effect not displayed, the point is left as it is.
            if (MaskCanvas == null || !this._isDisplayEffect)
                return;

            double deltaX = 0;
            double deltaY = 0;
            this.GetCoordinateOffset(ref deltaX, ref deltaY);
            var canvasSize = GetPreviewContentSize();
            pt.X -= deltaX;
            pt.Y -= deltaY;
            // After removing the offset, dividing by the content size gives a fraction: offset 80,
            // content width 640 and X 400 give 0.5.
            pt.X /= canvasSize.Width;
            pt.Y /= canvasSize.Height;
        }

        protected void GetCoordinateOffset(ref double deltaX, ref double deltaY)
        {
            // On this early return both deltas keep whatever the caller passed in.
            if (MaskCanvas == null || !this._isDisplayEffect)
                return;
            var canvasSize = GetPreviewContentSize();

            double groupPosX = 0;
            double groupPosY = 0;
            this.GetSelectedGroupPosXY(ref groupPosX, ref groupPosY);
            // Centering margin minus the group offset in pixels: margin 80, width 640 and group X
            // 0.25 give 80 − 160 = −80.
            deltaX = (MaskCanvas.ActualWidth - canvasSize.Width) / 2 - (groupPosX * canvasSize.Width);
            deltaY = (MaskCanvas.ActualHeight - canvasSize.Height) / 2 - (groupPosY * canvasSize.Height);
        }

        public void GetSelectedGroupPosXY(ref double posX, ref double posY)
        {
            var maskingCanvas = MaskCanvas;
            if (maskingCanvas == null)
                return;
            // Canvas positions are percentages turned into fractions; Y is negated.
            posX = maskingCanvas.CanvasPositionX / 100;
            posY = -maskingCanvas.CanvasPositionY / 100;
        }

        /// <summary>
        /// Inverse of CalcRadiusPercentList: each fraction is multiplied by the content size scaled
        /// by sizeX or sizeY, looping over percentXList's count after clearing the outputs.
        /// </summary>
        public void CalcRadiusActualList(
            ref List<double> axisXList, ref List<double> axisYList, List<double> percentXList, List<double> percentYList,
            double sizeX, double sizeY)
        {
            var canvasSize = GetPreviewContentSize();
            double canvasWidth = canvasSize.Width * sizeX;
            double canvasHeight = canvasSize.Height * sizeY;
            axisXList.Clear();
            axisYList.Clear();
            for (int i = 0; i < percentXList.Count; i++)
            {
                axisXList.Add(percentXList[i] * canvasWidth);
                axisYList.Add(percentYList[i] * canvasHeight);
            }
        }

        public void SetModifyAndReplaceProperty()
        {
            // Pushes the mode flags to the mask model only for the selected graph, and only when
            // the canvas, preview view and model all exist.
            if (this.MaskCanvas != null && MaskCanvas.PreviewView != null && MaskCanvas.PreviewView.MaskModel != null && IsSelected)
            {
                MaskCanvas.PreviewView.MaskModel.ResetModifyProperty(this.IsInModifyMode);
                MaskCanvas.PreviewView.MaskModel.ResetReplaceProperty(this.IsInReplaceMode);
            }
        }

        public int GetMixType()
        {
            // Read at the current position; 0 when the operator or parameter is missing.
            return GetValue<int>(OperatorIDs.MaskGraphCommonID_MixType);
        }

        protected T GetValue<T>(int pID, T defaultV = default(T), IOperatorProperty group = null)
        {
            // An explicit group operator takes precedence over the graph's own IOP.
            var curIOP = group == null ? this._iop : group;
            if (curIOP == null)
            {
                return defaultV;
            }
            var p = curIOP.GetParameter(pID);
            if (p == null)
                return defaultV;
            // Value interpolated at the graph's current position; a missing operator, parameter or
            // value returns defaultV.
            ParameterValue pv = p.InterpolatedValue(_position);
            if (pv == null)
                return defaultV;

            switch (pv.ValueType)
            {
                case ParameterType.Bool:
                    // Bool parameters hold an int, so GetValue<bool> on a stored 1 returns true
                    // through Convert.ChangeType.
                    return (T)Convert.ChangeType((pv as TypedParameterValue<int>).Value, typeof(T));
                case ParameterType.Double:
                    return (T)Convert.ChangeType((pv as TypedParameterValue<double>).Value, typeof(T));
                case ParameterType.Binary:
                    return (T)Convert.ChangeType((pv as TypedParameterValue<byte[]>).Value, typeof(T));
            }

            // Value types other than Bool, Double and Binary fall back to defaultV.
            return defaultV;
        }

        protected OperatorInterpolationAction GetSetAction(int pid, ParameterType type, object value)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            // Each set inserts a keyframe at the current position with absolute time and step
            // interpolation, so the value switches there without blending.
            action.type = OperatorInterpolationActionType.InsertKeyFrame;
            action.ParameterID = pid;
            ParameterValue pv = null;
            switch (type)
            {
                case ParameterType.Bool:
                    // Bool values are stored as int, true as 1, matching how GetValue reads them
                    // back; types other than Bool and Double leave the value null.
                    pv = new TypedParameterValue<int>(type, Convert.ToInt32(value));
                    break;
                case ParameterType.Double:
                    pv = new TypedParameterValue<double>(type, Convert.ToDouble(value));
                    break;
                default:
                    break;
            }
            action.key = new Keyframe(new ParameterPoint(pv, new MTime((double)_position)) { ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE }
                , null, InterpolationTypes.Step);
            return action;
        }
    }
}
