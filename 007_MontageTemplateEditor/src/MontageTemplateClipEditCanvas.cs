/*
 * Draws and mouse-edits the picture-in-picture frame of one secondary clip over a preview
 * rectangle, as a WPF canvas. All graphics live in a single DrawingVisual that is redrawn whole,
 * with a fixed list of four edit items painting into it in list order. The host pushes state in
 * through SetPipInfo, Resize, SetExternSplitGraphList and the motion track setters; each forwards
 * to the items and then redraws. Mouse events reach the items in reverse list order, and items
 * report edits back through the Notify methods, which raise the public events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MontageTemplateEditor
{
    /// <summary> 主模板编辑窗口dll中的直接控制编辑副片段的绘制画布 </summary>
    public class MontageTemplateClipEditCanvas : System.Windows.Controls.Canvas, IMontageTemplateClipEditCanvas
    {
        /// <summary>
        /// Callback for ClipPropertyChanged; items pass the track and clip index of the edited clip
        /// plus the actions that changed it.
        /// </summary>
        public delegate void ClipPropertyChangedEventHandler(uint uTrackIndex, uint uClipIndex, Braveren.TaltaNia.OperatorInterpolationAction[] actions, bool commit);
        public delegate void MotionTrackPatchChangedEventHandler(uint uTrackIndex, System.Collections.Generic.List<System.Windows.Point> motionPath);
        public delegate void ResetMotionTrackToolEnableEventHandler();

        /// <summary>
        /// The one visual that holds all drawn content; RefreshDrawing replaces its content rather
        /// than adding to it.
        /// </summary>
        private System.Windows.Media.DrawingVisual m_drawingVisaul = new System.Windows.Media.DrawingVisual();
        /// <summary>
        /// Order matters here: Draw runs front to back, mouse handlers run back to front, and
        /// MotionTrackItemIndex assumes a fixed position.
        /// </summary>
        private System.Collections.Generic.List<MontageTemplateClipEditItemBase> m_clipEditItemList = new System.Collections.Generic.List<MontageTemplateClipEditItemBase>();

        private MontageTemplateEditMode m_MontageTemplateEditModeValue;

        /// <summary>
        /// Must equal the position at which the constructor adds MontageTemplateMotionTrackItem; if
        /// that add moves, the `as` casts below yield null and the motion track calls throw
        /// NullReferenceException.
        /// </summary>
        private const int MotionTrackItemIndex = 1;

        public MontageTemplateClipEditCanvas() : base()
        {
            // Registering the visual both ways, together with the VisualChildrenCount and
            // GetVisualChild overrides, lets it render and take part in hit testing.
            AddVisualChild(m_drawingVisaul);
            AddLogicalChild(m_drawingVisaul);

            // Add order sets paint order: the pip item is painted first and the crop item last, so
            // the crop item is on top and also gets mouse events first.
            m_clipEditItemList.Add(new MontageTemplatePipItem(this));
            m_clipEditItemList.Add(new MontageTemplateMotionTrackItem(this));
            m_clipEditItemList.Add(new MontageTemplateExternSplitGraphItem(this));
            m_clipEditItemList.Add(new MontageTemplateCorpItem(this));

            // Stops WPF from drawing its dashed focus rectangle around the canvas.
            FocusVisualStyle = null;

            Loaded += new RoutedEventHandler(DrawingCanvas_Loaded);
            MouseDown += new MouseButtonEventHandler(DrawingCanvas_MouseDown);
            MouseMove += new System.Windows.Input.MouseEventHandler(DrawingCanvas_MouseMove);
            MouseUp += new MouseButtonEventHandler(DrawingCanvas_MouseUp);
        }

        /// <summary>
        /// Reports only the drawing visual, so elements placed in the Canvas Children collection
        /// are not shown as visual children.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The index is ignored; WPF only asks for indices below VisualChildrenCount, which is 0
        /// here.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return m_drawingVisaul;
        }

        /// <summary> 根据编辑目标片段对象的画中画信息，
        /// 动态绘制矩形框，作为编辑画中画参数的操纵杆</summary>
        public void RefreshDrawing()
        {
            // RenderOpen discards the previous drawing, so every item must draw itself on each
            // refresh; nothing appears until Close commits the context.
            DrawingContext ctx = m_drawingVisaul.RenderOpen();
            foreach (MontageTemplateClipEditItemBase ClipEdItem in m_clipEditItemList)
            {
                ClipEdItem.Draw(ctx);
            }
            ctx.Close();
        }

        #region IMontageTemplateClipEditCanvas成员
        /// <summary> 获取或设置预览区矩形内容的宽 </summary>
        public double PreviewContentRectWidth { get; set; }
        /// <summary> 获取或设置预览区矩形内容的高 </summary>
        public double PreviewContentRectHeight { get; set; }

        #region 主模板编辑窗口设置接口
        /// <summary> 设置编辑目标片段对象的画中画信息 </summary>
        ///
        /// <param name="clipPipInfo">输入参数，
        ///                           给定的片段名称如果是空串，表示清除编辑目标片段</param>
        public void SetPipInfo(Braveren.RenroTia.EditorComponents.MovieEditorComponents.PipInfo clipPipInfo, Braveren.TaltaNia.ISequence sequecne)
        {
            // Both stay null when the sequence, the pip info, the track or the clip is missing,
            // and the items then receive nulls, which clears the edit target.
            Braveren.RenroTia.Api.PropertyParam clipPipPropertyParam = null;
            Braveren.RenroTia.Api.PipRectParam clipPipRectParam = null;
            Braveren.TaltaNia.ITrack Track = sequecne == null || clipPipInfo == null
                                               ? null
                                               : sequecne.GetTrack(clipPipInfo.TrackIndex);
            Braveren.TaltaNia.IBaseClip clip = Track == null ? null : Track.GetClip(clipPipInfo.ClipIndex);
            if (clip != null)
            {
                clipPipPropertyParam = new Braveren.RenroTia.Api.PropertyParam();
                // If the property lookup fails the method returns early: items keep their previous
                // clip state and no redraw happens.
                if (!Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.GetProperty(Track,
                                                                                                     clipPipInfo.ClipIndex,
                                                                                                     (Braveren.TaltaNia.MTime)clipPipInfo.Position,
                                                                                                     ref clipPipPropertyParam))
                    return;
                clipPipRectParam = new Braveren.RenroTia.Api.PipRectParam();
                // The frame is computed with origin (0,0) in a box of PreviewContentRectWidth by
                // PreviewContentRectHeight, so Resize must run first; before that both are 0 and
                // the frame is computed against an empty area.
                if (!Braveren.RenroTia.EditorComponents.MovieEditorComponents.SequenceHelper.CalcuFrame(clip,
                                                                                                    0,
                                                                                                    0,
                                                                                                    PreviewContentRectWidth,
                                                                                                    PreviewContentRectHeight,
                                                                                                    clipPipPropertyParam,
                                                                                                    ref clipPipRectParam,
                                                                                                    false))
                    return;
            }
            // Every item gets the same clip, sequence, property and frame values.
            foreach (MontageTemplateClipEditItemBase item in m_clipEditItemList)
            {
                item.SetClipPipInfo(clipPipInfo, sequecne, clipPipPropertyParam, clipPipRectParam);
            }
            RefreshDrawing();
        }

        /// <summary> 重新设置画布以及画布上的预览区矩形画布尺寸，
        /// 画布矩形的实际大小和宽高比依据外部预览区的矩形内容的实际矩形大小和宽高比</summary>
        ///
        /// <param name="canvasWidth">输入参数，
        ///                           画布矩形的新宽</param>
        /// <param name="canvasHeight">输入参数，
        ///                            画布矩形的新高</param>
        /// <param name="previewContentWidth">输入参数，
        ///                                   预览区矩形内容的新宽</param>
        /// <param name="previewContentHeight">输入参数，预览
        ///                                    区矩形内容的新高</param>
        public void Resize(double canvasWidth, double canvasHeight, double previewContentWidth, double previewContentHeight)
        {
            // Width and Height size the canvas itself, while the preview content size is kept
            // separately for later frame calculations in SetPipInfo.
            Width = canvasWidth;
            Height = canvasHeight;
            PreviewContentRectWidth = previewContentWidth;
            PreviewContentRectHeight = previewContentHeight;

            foreach (MontageTemplateClipEditItemBase item in m_clipEditItemList)
            {
                item.Resize(canvasWidth, canvasHeight,
                            previewContentWidth, previewContentHeight);
            }
            RefreshDrawing();
        }

        /// <summary> 外部设置编辑副片段可参考的
        /// 视频主轨道上的所有分割点信息列表 </summary>
        ///
        /// <param name="externSplitGraphList">
        /// 输入参数，
        /// 视频主轨道上的所有分割点信息 </param>
        public void SetExternSplitGraphList(System.Collections.Generic.List<Braveren.TaltaNia.SplitGraph> externSplitGraphList)
        {
            // Only the split graph item takes the list; the other items are untouched, but the
            // whole canvas is still redrawn.
            foreach (MontageTemplateClipEditItemBase misc in m_clipEditItemList)
            {
                if (misc is MontageTemplateExternSplitGraphItem)
                {
                    (misc as MontageTemplateExternSplitGraphItem).ExternSplitGraphList
                        = externSplitGraphList;
                }
            }
            RefreshDrawing();
        }

        /// <summary> 模板编辑窗口从本窗口获取画布的宽高 </summary>
        public void GetCanvasWidthAndHeight(ref double width, ref double height)
        {
            // Width and Height are NaN until Resize sets them, since WPF leaves them unset by
            // default.
            width = Width;
            height = Height;
        }

        /// <summary> 模板编辑窗口从本窗口获取预览区矩形内容的宽高 </summary>
        public void GetPreviewContentRectWidthAndHeight(ref double previewContentRectWidth,
                                                        ref double previewContentRectHeight)
        {
            previewContentRectWidth = PreviewContentRectWidth;
            previewContentRectHeight = PreviewContentRectHeight;
        }

        #endregion

        #region 通知外部本窗口接口

        /// <summary> 本面板的编辑操作导致编辑目标副片段的画中画参数值发生变化，
        /// 通知外部编辑目标副片段的状态变化事件 </summary>
        ///
        /// <param name="uTrackIndex">输入参数，每个轨道索引</param>
        /// <param name="uClipIndex">输入参数，每个副片段索引</param>
        /// <param name="actions">输入参数，引起状态变化的操作项</param>
        /// <param name="commit">输入参数，在鼠标左键松开时为true，表示下一个状态是最终状态</param>
        public event ClipPropertyChangedEventHandler ClipPropertyChanged;

        public void NotifyClipPropertyChanged(uint uTrackIndex, uint uClipIndex,
                                              Braveren.TaltaNia.OperatorInterpolationAction[] actions,
                                              bool commit)
        {
            // With no subscribers the notification is silently dropped.
            if (ClipPropertyChanged != null)
            {
                ClipPropertyChanged(uTrackIndex, uClipIndex, actions, commit);
            }
        }
        #endregion
        #endregion
        #region 鼠标动作响应函数

        private void DrawingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            // Enables drop targeting once the canvas is loaded.
            AllowDrop = true;
        }

        private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press is handled only when the left button is down and middle and right are up, so
            // chords such as left plus right are ignored.
            if (e.LeftButton != MouseButtonState.Pressed ||
                e.MiddleButton != MouseButtonState.Released ||
                e.RightButton != MouseButtonState.Released)
                return;
            // Reverse order gives the topmost painted item the first look; the loop does not stop
            // when an item sets Handled, so every item still receives the event.
            for (int i = m_clipEditItemList.Count - 1; i >= 0; i--)
            {
                m_clipEditItemList[i].OnMouseDown(this, e);
            }
        }

        private void DrawingCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            for (int i = m_clipEditItemList.Count - 1; i >= 0; i--)
            {
                m_clipEditItemList[i].OnMouseMove(this, e);
            }
            // Redraws only if some item marked the event handled, so moves that change nothing
            // cost no redraw; press and release do not redraw here.
            if (e.Handled) RefreshDrawing();
        }

        private void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Filters by the button that changed, so a middle or right release is ignored while a
            // left or extra button release passes through.
            if (e.ChangedButton == MouseButton.Middle ||
                e.ChangedButton == MouseButton.Right)
                return;
            for (int i = m_clipEditItemList.Count - 1; i >= 0; i--)
            {
                m_clipEditItemList[i].OnMouseUp(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Only forwards the flag; no redraw follows, unlike SetMotionTrackPath.
        /// </summary>
        public void SetMotionTrackToolEnable(bool isEnable)
        {
            (m_clipEditItemList[MotionTrackItemIndex] as MontageTemplateMotionTrackItem).SetMotionTrackToolEnable(isEnable);
        }

        /// <summary>
        /// Hands the new path to the motion track item and then redraws so the path shows at once.
        /// </summary>
        public void SetMotionTrackPath(System.Collections.Generic.List<System.Windows.Point> path)
        {
            (m_clipEditItemList[MotionTrackItemIndex] as MontageTemplateMotionTrackItem).SetMotionTrackPath(path);
            RefreshDrawing();
        }

        /// <summary>画笔修改动态路径时调用</summary>
        public event MotionTrackPatchChangedEventHandler MotionTrackPatchChanged;

        /// <summary>
        /// Raised by items when the user edits the motion path with the pen; the path is passed as
        /// given.
        /// </summary>
        public void NotifyMotionTrackPatchChanged(uint uTrackIndex, System.Collections.Generic.List<System.Windows.Point> motionPath)
        {
            if (MotionTrackPatchChanged != null)
            {
                MotionTrackPatchChanged(uTrackIndex, motionPath);
            }
        }

        /// <summary>通知编辑器重置 开启、关闭动态路径按钮的可用状态</summary>
        public event ResetMotionTrackToolEnableEventHandler ResetMotionTrackToolEnable;

        /// <summary>
        /// Lets items ask the host to recompute whether the motion path buttons are enabled.
        /// </summary>
        public void NotifyResetMotionTrackToolEnable()
        {
            if (ResetMotionTrackToolEnable != null)
            {
                ResetMotionTrackToolEnable();
            }
        }

        public MontageTemplateEditMode MontageTemplateEditModeValue
        {
            get
            {
                return m_MontageTemplateEditModeValue;
            }
            set
            {
                // Assigning the current value does nothing; a change triggers a redraw, and items
                // are not told the new mode directly here.
                if (m_MontageTemplateEditModeValue != value)
                {
                    m_MontageTemplateEditModeValue = value;
                    RefreshDrawing();
                }
            }
        }
    }
}
