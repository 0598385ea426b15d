/*
 * Keeps the on-screen handles for one clip's picture-in-picture box in the montage template
 * editor, and converts between clip geometry and canvas pixels. SetClipPipInfo builds its own pose
 * and rect objects from the caller's, negates the rotation, and fills eight resize handles and one
 * rotation handle through RefreshPoint. Both Resize overloads do nothing until that call has
 * succeeded and set m_isValid. Handle positions come from ConvertPoint, which rotates an offset
 * from the box centre and then adds the margin that centres the preview content in the canvas;
 * ConvertBackPoint applies the margin and rotation the other way. Subclasses draw the box and
 * handle the mouse, and CalPropertyParameterPsoition turns an edited box centre back into
 * percentage positions on a pose.
 */
using System;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using System.Windows.Controls;
using System.Windows.Input;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Base for an editable clip box. Subclasses implement drawing and the mouse down, move and up
    /// sequence, while this class holds the shared handle points and the pose and rect objects they
    /// update.
    /// </summary>
    abstract class MontageTemplateClipEditItemBase
    {
        /// <summary>
        /// 两端轴的十个控制点，加上旋转点
        /// </summary>
        protected Point mRotationPt;
        /// <summary>
        /// All handle points are canvas pixels, already rotated and shifted by the preview margin,
        /// so they can be drawn or hit-tested as they are.
        /// </summary>
        protected Point mLeftTopPt;
        protected Point mCenterTopPt;
        protected Point mRightTopPt;
        protected Point mRightCenterPt;
        protected Point mRightBottomPt;
        protected Point mCenterBottomPt;
        protected Point mLeftBottomPt;
        protected Point mLeftCenterPt;
        /// <summary>
        /// Supplies the canvas and preview-content sizes that every ConvertPoint and
        /// ConvertBackPoint call reads. It is not assigned in this class, so it must be set before
        /// SetClipPipInfo runs, or RefreshPoint throws on a null reference.
        /// </summary>
        protected IMontageTemplateClipEditCanvas m_clipEditCanvas;
        /// <summary>
        /// Becomes true only at the end of a successful SetClipPipInfo, and both Resize overloads
        /// return at once while it is false.
        /// </summary>
        protected bool m_isValid;
        //拖拽相应的值
        protected bool m_MouseDown = false;
        protected Point mMouseDownPoint;

        /// <summary>
        /// These are new instances built from the caller's objects in SetClipPipInfo, so later
        /// edits go to these objects and not to the caller's references.
        /// </summary>
        protected PropertyParam mPropertyParameter;
        protected PipRectParam mPipRectParam;
        protected PipInfo mClipPipInfo;
        protected ISequence mSequence;

        public abstract void Draw(DrawingContext dc);

        /// <summary>
        /// Each handler receives the parent canvas. ConvertBackPoint is available to turn a pointer
        /// position into an unrotated offset from the box centre.
        /// </summary>
        public abstract void OnMouseDown(Canvas parentCanvas, MouseButtonEventArgs e);
        public abstract void OnMouseMove(Canvas parentCanvas, MouseEventArgs e);
        public abstract void OnMouseUp(Canvas parentCanvas, MouseButtonEventArgs e);

        public virtual void SetClipPipInfo(PipInfo clipPipInfo, ISequence sequence, PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            // Cleared first, so any early return below leaves the item marked invalid even if it
            // held a previous clip.
            m_isValid = false;
            if (clipPipInfo == null || propertyParam == null || pipRectParam == null || sequence == null)
            {
                return;
            }

            mClipPipInfo = new PipInfo(clipPipInfo);                                    //Pip位置，序列、视频、静帧等
            mPropertyParameter = new PropertyParam(propertyParam);                      //姿态参数、旋转、缩放、裁剪
            mPipRectParam = new PipRectParam(pipRectParam);                             //Pip中心点、宽高，本来中心点是和positionX和positionY绑定的，是监听得到的，这个监听依赖MediaView，是视频预览编辑对应的类
            mSequence = sequence;
            // The stored rotation is negated, and ConvertPoint negates it again. For a pose
            // rotation of 30, the value is stored as -30 and ConvertPoint uses radian = 30/180*pi
            // ≈ 0.524, while ConvertBackPoint uses -0.524.
            mPropertyParameter.Rotation = -mPropertyParameter.Rotation;
            // Requires m_clipEditCanvas, because each protected ConvertPoint call queries its
            // sizes.
            RefreshPoint(mPropertyParameter, mPipRectParam);
            m_isValid = true;
        }

        /// <summary>
        /// 设置当前画布大小, 窗口大小改变算出所有点来
        /// </summary>
        /// <param name="canvasWidth"></param>
        /// <param name="canvasHeight"></param>
        /// <returns></returns>
        public virtual void Resize(double canvasWidth, double canvasHeight, double previewContentWidth, double previewContentHeight)
        {
            if (!m_isValid || mClipPipInfo == null)
            {
                return;
            }

            // The clip is looked up by track index and clip index. If any link is missing, the
            // method returns with the old handles and rect untouched.
            ITrack track = mSequence == null || mClipPipInfo == null ? null : mSequence.GetTrack(mClipPipInfo.TrackIndex);
            IBaseClip baseClip = track == null ? null : track.GetClip(mClipPipInfo.ClipIndex);
            if (baseClip == null || mPropertyParameter == null)
            {
                return;
            }

            // The rect is rebuilt from scratch by CalcuFrame for the given preview size, instead
            // of scaling the old one. If CalcuFrame fails, mPipRectParam is left as this empty new
            // instance.
            mPipRectParam = new PipRectParam();
            // On success, the eight handles and the rotation handle are recomputed with the
            // caller's canvas size through the private ConvertPoint. The rotation handle is placed
            // 20 units beyond the top edge before rotation, so it follows the box when it is
            // tilted.
            if (!SequenceHelper.CalcuFrame(baseClip, 0, 0, previewContentWidth, previewContentHeight, mPropertyParameter, ref mPipRectParam, false))
            {
                return;
            }

            //可缩放的八个点，X是横坐标，Y是纵坐标
            //上左
            mLeftTopPt = ConvertPoint(new Point(-mPipRectParam.Width / 2, -mPipRectParam.Height / 2), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //上中
            mCenterTopPt = ConvertPoint(new Point(0, -mPipRectParam.Height / 2), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //上右
            mRightTopPt = ConvertPoint(new Point(mPipRectParam.Width / 2, -mPipRectParam.Height / 2), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //中右
            mRightCenterPt = ConvertPoint(new Point(mPipRectParam.Width / 2, 0), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //下右
            mRightBottomPt = ConvertPoint(new Point(mPipRectParam.Width / 2, mPipRectParam.Height / 2), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //下中
            mCenterBottomPt = ConvertPoint(new Point(0, mPipRectParam.Height / 2), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //下左
            mLeftBottomPt = ConvertPoint(new Point(-mPipRectParam.Width / 2, mPipRectParam.Height / 2), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //中左
            mLeftCenterPt = ConvertPoint(new Point(-mPipRectParam.Width / 2, 0), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);
            //旋转
            mRotationPt = ConvertPoint(new Point(0, -mPipRectParam.Height / 2 - 20), mPropertyParameter, mPipRectParam, canvasWidth, canvasHeight);

        }

        /// <summary>
        /// 因为视频姿态参数和PIP的长宽和中心点坐标是有关联关系的， 通过姿态参数和长宽坐标计算出画布渲染坐标
        /// </summary>
        /// <param name="point">PIP距离中心点的距离</param>
        /// <param name="propertyParam">姿态参数</param>
        /// <param name="pipRectParam">视频大小位置</param>
        /// <param name="canvasWidth"></param>
        /// <param name="canvasHeight"></param>
        /// <returns></returns>
        private Point ConvertPoint(Point point, PropertyParam propertyParam, PipRectParam pipRectParam, double canvasWidth, double canvasHeight)
        {
            //计算偏移点相对与Pip的实际偏移
            double radian = -propertyParam.Rotation / 180 * Math.PI;
            // Rotating the offset by the pose angle keeps the handles on a tilted box. At radian
            // pi/2, an offset of (0,-50) ends up level with the centre instead of above it.
            Point realOffsetRotation = SequenceHelper.RotationPoint(point, radian);

            double _PreviewContentWidth = 0;
            double _PreviewContentHeight = 0;
            // Only the preview size is queried here; the canvas size comes from the caller's
            // arguments.
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref _PreviewContentWidth, ref _PreviewContentHeight);

            // The preview content is centred in the canvas, so half the leftover space is the
            // offset. A canvas 800 wide with a preview 640 wide gives leftMargin 80.
            double leftMargin = (canvasWidth - _PreviewContentWidth) / 2; //单位：像素
            double topMargin = (canvasHeight - _PreviewContentHeight) / 2;

            // Box centre (in preview coordinates) plus rotated offset plus margin gives the canvas
            // pixel position.
            return new Point(pipRectParam.CenterPoint.X + realOffsetRotation.X + leftMargin, pipRectParam.CenterPoint.Y + realOffsetRotation.Y + topMargin);
        }

        /// <summary>
        /// Fills the same nine handles as the sizing Resize overload, but the sizes come from
        /// m_clipEditCanvas through the protected ConvertPoint, so the canvas's current layout is
        /// used.
        /// </summary>
        protected virtual void RefreshPoint(PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            //可缩放的八个点
            mLeftTopPt = ConvertPoint(new Point(-pipRectParam.Width / 2, -pipRectParam.Height / 2), propertyParam, pipRectParam);
            mCenterTopPt = ConvertPoint(new Point(0, -pipRectParam.Height / 2), propertyParam, pipRectParam);
            mRightTopPt = ConvertPoint(new Point(pipRectParam.Width / 2, -pipRectParam.Height / 2), propertyParam, pipRectParam);
            mRightCenterPt = ConvertPoint(new Point(pipRectParam.Width / 2, 0), propertyParam, pipRectParam);
            mRightBottomPt = ConvertPoint(new Point(pipRectParam.Width / 2, pipRectParam.Height / 2), propertyParam, pipRectParam);
            mCenterBottomPt = ConvertPoint(new Point(0, pipRectParam.Height / 2), propertyParam, pipRectParam);
            mLeftBottomPt = ConvertPoint(new Point(-pipRectParam.Width / 2, pipRectParam.Height / 2), propertyParam, pipRectParam);
            mLeftCenterPt = ConvertPoint(new Point(-pipRectParam.Width / 2, 0), propertyParam, pipRectParam);
            //旋转点
            mRotationPt = ConvertPoint(new Point(0, -pipRectParam.Height / 2 - 20), propertyParam, pipRectParam);
        }

        /// <summary>
        /// 因为视频姿态参数和PIP的长宽和中心点坐标是有关联关系的， 通过姿态参数和长宽坐标计算出画布渲染坐标
        /// </summary>
        /// <param name="point">PIP距离中心点的距离</param>
        /// <param name="propertyParam">姿态参数</param>
        /// <param name="pipRectParam">视频大小位置</param>
        /// <returns></returns>
        protected Point ConvertPoint(Point point, PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            //计算偏移点相对与Pip的实际偏移
            double radian = -propertyParam.Rotation / 180 * Math.PI;
            Point realOffsetRotation = SequenceHelper.RotationPoint(point, radian);


            double canvasWidth = 0;
            double canvasHeight = 0;
            // Both sizes are read fresh on every call, so nothing cached can go stale between
            // handles.
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);

            double _PreviewContentWidth = 0;
            double _PreviewContentHeight = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref _PreviewContentWidth, ref _PreviewContentHeight);


            double leftMargin = (canvasWidth - _PreviewContentWidth) / 2; //单位：像素
            double topMargin = (canvasHeight - _PreviewContentHeight) / 2;


            return new Point(pipRectParam.CenterPoint.X + realOffsetRotation.X + leftMargin, pipRectParam.CenterPoint.Y + realOffsetRotation.Y + topMargin);
        }

        /// <summary>
        /// Takes the reverse route from ConvertPoint: it subtracts the margin and the box centre
        /// from a canvas point, then rotates by the opposite angle. It needs mPropertyParameter and
        /// mPipRectParam, which exist only after a valid SetClipPipInfo.
        /// </summary>
        protected Point ConvertBackPoint(Point point)
        {
            // The stored rotation is already negated, so the positive sign here is the opposite of
            // the angle ConvertPoint uses.
            double radian = mPropertyParameter.Rotation / 180 * Math.PI;

            double canvasWidth = 0;
            double canvasHeight = 0;
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);

            double PreviewContentWidth = 0;
            double PreviewContentHeight = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref PreviewContentWidth, ref PreviewContentHeight);


            double leftMargin = (canvasWidth - PreviewContentWidth) / 2; //单位：像素
            double topMargin = (canvasHeight - PreviewContentHeight) / 2;

            // The result is relative to the box centre in preview coordinates, the same frame as
            // the offsets passed to ConvertPoint.
            Point p = new Point(point.X - mPipRectParam.CenterPoint.X - leftMargin, point.Y - mPipRectParam.CenterPoint.Y - topMargin);
            return SequenceHelper.RotationPoint(p, radian);
        }

        /// <summary>
        /// 缩放关联点
        /// </summary>
        /// <param name="widthRatio">宽度缩放系数</param>
        /// <param name="heightRatio">高度缩放系数</param>
        public virtual void Resize(double widthRatio, double heightRatio)
        {

            if (!m_isValid)
            {
                return;
            }

            // Scales every handle and the rect about the canvas origin instead of re-deriving
            // them. With widthRatio 1.5, a handle at x 100 moves to 150.
            this.mRotationPt.X *= widthRatio;
            this.mRotationPt.Y *= heightRatio;

            this.mLeftTopPt.X *= widthRatio;
            this.mLeftTopPt.Y *= heightRatio;
            this.mCenterTopPt.X *= widthRatio;
            this.mCenterTopPt.Y *= heightRatio;
            this.mRightTopPt.X *= widthRatio;
            this.mRightTopPt.Y *= heightRatio;
            this.mRightCenterPt.X *= widthRatio;
            this.mRightCenterPt.Y *= heightRatio;
            this.mRightBottomPt.X *= widthRatio;
            this.mRightBottomPt.Y *= heightRatio;
            this.mCenterBottomPt.X *= widthRatio;
            this.mCenterBottomPt.Y *= heightRatio;
            this.mLeftBottomPt.X *= widthRatio;
            this.mLeftBottomPt.Y *= heightRatio;
            this.mLeftCenterPt.X *= widthRatio;
            this.mLeftCenterPt.Y *= heightRatio;

            // The centre, Width, Height and OrigionWidth/OrigionHeight are scaled as well, so
            // later ConvertPoint or CalPropertyParameterPsoition calls see the new size.
            // mPropertyParameter is not changed.
            this.mPipRectParam.CenterPoint.X *= widthRatio;
            this.mPipRectParam.CenterPoint.Y *= heightRatio;

            this.mPipRectParam.Width *= widthRatio;
            this.mPipRectParam.Height *= heightRatio;
            this.mPipRectParam.OrigionWidth *= widthRatio;
            this.mPipRectParam.OrigionHeight *= heightRatio;
        }

        /// <summary>
        /// Writes PositionX and PositionY on propertyParam so that the clip's centre lands at
        /// pipRectParam.CenterPoint. Returns false for null inputs, a missing clip, or a failed
        /// CalcuFrame.
        /// </summary>
        protected bool CalPropertyParameterPsoition(PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            if (propertyParam == null || pipRectParam == null)
                return false;

            ITrack track = mSequence == null || mClipPipInfo == null ? null : mSequence.GetTrack(mClipPipInfo.TrackIndex);
            IBaseClip clip = track == null ? null : track.GetClip(mClipPipInfo.ClipIndex);

            if (clip == null)
                return false;

            double _PreviewContentWidth = 0;
            double _PreviewContentHeight = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref _PreviewContentWidth, ref _PreviewContentHeight);

            // The positions, including Z, are zeroed first so that CalcuFrame gives the reference
            // centre with no offset. The new position is then measured from that centre.
            propertyParam.PositionX = propertyParam.PositionY = propertyParam.PositionZ = 0;

            //按控件原始大小计算摄影姿态
            PipRectParam tempPipRectParam = new PipRectParam();
            if (!SequenceHelper.CalcuFrame(clip, 0, 0, _PreviewContentWidth, _PreviewContentHeight, propertyParam, ref tempPipRectParam, false))
                return false;

            // Position is a percentage of the preview size, with Y counted upward. For a 640x360
            // preview, reference centre (320,180) and target (384,144), PositionX is 10 and
            // PositionY is 10.
            propertyParam.PositionX = ((pipRectParam.CenterPoint.X - tempPipRectParam.CenterPoint.X)) / _PreviewContentWidth * 100;
            propertyParam.PositionY = ((tempPipRectParam.CenterPoint.Y - pipRectParam.CenterPoint.Y)) / _PreviewContentHeight * 100;

            return true;
        }
    }
}
