/*
 * Lets the user paint or erase a per-pixel selection mask over a video frame, shows that mask's
 * outline on a drawing canvas and sends the finished mask to the clip as a sequence command. The
 * control subscribes to events of the TimelineMediaEditorModel held in DataContext. Mouse handlers
 * on the draw target turn each stroke into a call to a native routine in GraphCalculate.dll. That
 * routine updates the mask and fills a BGRA border buffer that the canvas's first graph, a
 * VectorColorGraphBrush, draws. The model's TempVectorColorBrushMask holds the working mask until
 * mouse-up, or a clear, commits it through the model's command sequence.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class VectorColorDrawOptions : DrawingToolsBase, INotifyPropertyChanged
    {
        /// <summary>
        /// The mask and border arrays go in by ref to their first element, so the native side reads
        /// and writes the managed buffers directly. isAllErased comes back as 1 when the routine
        /// reports the mask as empty.
        /// </summary>
        [DllImport("GraphCalculate.dll")]
        public static extern bool GraphCalculate_VideoVector_MaskAndBorder(ref byte pMaskData, int nRows, int nCols, int[] brushInfo, ref byte pOutImgData, int nOutRows, int nOutCols, int toolType, ref int isAllErased);

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged with the given name; nothing is raised while no handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        // Event public class member for property change notification.
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        /// <summary>
        /// Starting radius in canvas units, given to newly created brush graphs and to the active
        /// tool.
        /// </summary>
        private double _brushRadius = 10;
        public VectorColorDrawOptions()
        {
            InitializeComponent();

            InitTools();
        }

        /// <summary>
        /// Each handler is removed before it is added, so a repeated Loaded on the same model does
        /// not attach it twice. The final refresh draws whatever mask the model already holds.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as TimelineMediaEditorModel;
            if (model != null)
            {
                model.ShowVectorColorCanvas -= new TimelineMediaEditorModel.ShowVectorColorCanvasEventHandler(OnShowCanvas);
                model.RefreshVectorColorEvent -= new TimelineMediaEditorModel.RefreshVectorColorHandler(OnRefreshVectorColorArea);
                model.InitVectorColorEvent -= new TimelineMediaEditorModel.InitVectorColorHandler(OnInitVectorColorArea);
                model.ExitDrawingModeEvent -= new TimelineMediaEditorModel.ExitDrawingModeHandler(ExitDrawingMode);

                model.ShowVectorColorCanvas += new TimelineMediaEditorModel.ShowVectorColorCanvasEventHandler(OnShowCanvas);
                model.RefreshVectorColorEvent += new TimelineMediaEditorModel.RefreshVectorColorHandler(OnRefreshVectorColorArea);
                model.InitVectorColorEvent += new TimelineMediaEditorModel.InitVectorColorHandler(OnInitVectorColorArea);
                model.ExitDrawingModeEvent += new TimelineMediaEditorModel.ExitDrawingModeHandler(ExitDrawingMode);
            }
            OnRefreshVectorColorArea();
        }

        /// <summary>
        /// Detaches from the model and disables the canvas so it takes no input while unloaded.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as TimelineMediaEditorModel;
            if (model != null)
            {
                model.ShowVectorColorCanvas -= new TimelineMediaEditorModel.ShowVectorColorCanvasEventHandler(OnShowCanvas);
                model.RefreshVectorColorEvent -= new TimelineMediaEditorModel.RefreshVectorColorHandler(OnRefreshVectorColorArea);
                model.InitVectorColorEvent -= new TimelineMediaEditorModel.InitVectorColorHandler(OnInitVectorColorArea);
                model.ExitDrawingModeEvent -= new TimelineMediaEditorModel.ExitDrawingModeHandler(ExitDrawingMode);
            }
            OnShowCanvas(false);
        }

        /// <summary>
        /// Rebuilds the border image from the model's stored mask without painting (tool type 1, no
        /// stroke points). It is skipped while a stroke is in progress, so it cannot overwrite the
        /// mask being edited.
        /// </summary>
        public void OnRefreshVectorColorArea(bool isForceUpdateOne = true)
        {
            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (model == null || DrawCanvas == null || model.IsDrawing == true) return;

            byte[] VectorColorBrushMask = model.VectorColorBrushMask;
            if (VectorColorBrushMask != null)
            {
                // The mask is one byte per image pixel, e.g. 1920 × 1080 = 2,073,600 bytes; a mask
                // of any other length is ignored.
                if (VectorColorBrushMask.Length != model.CurImageHeight * model.CurImageWidth)
                {
                    return;
                }
                GraphBase graph = DrawCanvas.GetGraph(0);
                if (graph != null && graph is VectorColorGraphBrush)
                {
                    VectorColorGraphBrush VectorColorGraphBrush = graph as VectorColorGraphBrush;
                    // Four bytes per canvas pixel for the Bgra32 bitmap drawn in DrawBrush, e.g. a
                    // 200 × 100 canvas needs 80,000 bytes.
                    VectorColorGraphBrush.AreaBorder = new byte[(int)DrawCanvas.ActualHeight * (int)DrawCanvas.ActualWidth * 4];
                    VectorColorGraphBrush.VectorColorBrushMask = VectorColorBrushMask;
                    // Layout: two stroke endpoints (here -1, meaning no stroke), brush diameter,
                    // border colour as an RGB integer, and the translucent-brush flag.
                    int[] brushInfo = 
                    { 
                        -1,
                        -1,
                        -1,
                        -1, 
                        (int)VectorColorGraphBrush.BrushRadius * 2,
                        (int)DrawCanvas.ParseRGB((DrawCanvas.AreaBorderBrush as SolidColorBrush).Color),
                        DrawCanvas.IsShowTranslucentBrush ? 1 : 0
                    };
                    GraphCalculate_VideoVector_MaskAndBorder(ref VectorColorGraphBrush.VectorColorBrushMask[0], model.CurImageHeight, model.CurImageWidth, brushInfo, ref VectorColorGraphBrush.AreaBorder[0], (int)(DrawCanvas.ActualHeight), (int)(DrawCanvas.ActualWidth), 1, ref VectorColorGraphBrush.IsAllErased[0]);
                    if (VectorColorGraphBrush.IsAllErased[0] == 1)
                    {
                        model.HasArea = false;
                    }
                    else
                    {
                        model.HasArea = true;
                    }
                    VectorColorGraphBrush.RefreshDrawing();
                }
                else
                {
                    // With no brush graph yet, this call only creates and selects one; the mask is
                    // drawn on a later refresh.
                    VectorColorGraphBrush graphplane = new VectorColorGraphBrush(DrawCanvas);
                    graphplane.BrushRadius = BrushRadius;
                    DrawCanvas.AddGraph(graphplane);
                    DrawCanvas.SelectGraph(DrawCanvas.GraphCount - 1);
                }
            }
            else
            {
                // A null mask means the clip has no selection, so any drawn graph is cleared.
                DrawCanvas.RemoveAllGraph();
                model.HasArea = false;
            }
        }

        public void OnRefreshDrawing()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Enables or disables the drawing canvas; does nothing if the canvas is not a
        /// VectorColorDrawingCanvas.
        /// </summary>
        public void OnShowCanvas(bool isShow)
        {
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (DrawCanvas == null) return;
            DrawCanvas.Enabled = isShow;
        }

        /// <summary>
        /// Resets to an empty selection and leaves drawing mode without sending anything to the
        /// clip.
        /// </summary>
        public void OnInitVectorColorArea()
        {
            var model = DataContext as TimelineMediaEditorModel;
            if (model == null) return;

            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (DrawCanvas == null) return;

            model.HasArea = false;
            model.TempVectorColorBrushMask = new byte[0];
            DrawCanvas.RemoveAllGraph();
            ExitDrawingMode();
        }

        /// <summary>
        /// List order matters: VectorColorTool_Click turns the tool type into a list index by
        /// subtracting one.
        /// </summary>
        private void InitTools()
        {
            _tools.Add(new VectorColorDrawToolBrush());
            _tools.Add(new VectorColorDrawToolEraser());
        }

        private void VectorColorTool_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as TimelineMediaEditorModel;
            var btn = sender as StateButton;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (model == null || DrawCanvas == null || btn == null) return;

            // State 0 picks the tool named by the button's CommandParameter; any other state
            // leaves drawing mode.
            if (btn.State == 0)
            {
                model.IsShowColorGradingPreview = true;
                VectorColorToolType type = (VectorColorToolType)(sender as Button).CommandParameter;
                model.ToolSelector = type;
                // A tool value of 1 selects index 0, the brush added first in InitTools.
                _curToolIndex = (int)type - 1;
                SetToolRadius();
                _tools[_curToolIndex].SetCursor(DrawCanvas);
                DrawCanvas.IsShowTranslucentBrush = false;
            }
            else
            {
                ExitDrawingMode();
            }
            OnRefreshVectorColorArea();
        }

        /// <summary>
        /// Index -1 marks "no active tool", so a later BrushRadius change leaves the tool list
        /// untouched.
        /// </summary>
        private void ExitDrawingMode()
        {
            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (model == null || DrawCanvas == null) return;

            model.ToolSelector = VectorColorToolType.None;
            model.IsDrawing = false;
            _curToolIndex = -1;
            DrawCanvas.IsShowTranslucentBrush = true;
            DrawCanvas.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Unlike OnInitVectorColorArea, this also commits the emptied mask to the clip.
        /// </summary>
        private void ClearSelection_Click(object sender, RoutedEventArgs e)
        {
            var model = DataContext as TimelineMediaEditorModel;
            var btn = sender as StateButton;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;

            model.HasArea = false;
            model.TempVectorColorBrushMask = new byte[0];
            DrawCanvas.RemoveAllGraph();
            ExitDrawingMode();
            AsynBrushMaskToClip();
        }

        public int CurToolIndex
        {
            get { return _curToolIndex; }
            set
            {
                if (_curToolIndex != value)
                {
                    _curToolIndex = value;
                }
            }
        }

        /// <summary>
        /// Swapping the target redraws the stored mask and reapplies the model's canvas visibility.
        /// </summary>
        public override IDrawSource DrawTarget
        {
            get { return base.DrawTarget; }
            set
            {
                base.DrawTarget = value;

                OnRefreshVectorColorArea();
                var model = DataContext as TimelineMediaEditorModel;
                if (model != null)
                {
                    OnShowCanvas(model.IsVectorColorCanvas);
                }
            }
        }

        #region OnTarget

        /// <summary>
        /// The left button stamps a dab at the press point. The right button cancels drawing mode
        /// and redraws the stored mask.
        /// </summary>
        public override void OnTargetMouseDown(object sender, MouseButtonEventArgs e)
        {
            base.OnTargetMouseDown(sender, e);

            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (model != null && model.ToolSelector != VectorColorToolType.None)
            {
                model.IsDrawing = true;
                if (e.ChangedButton == MouseButton.Left)
                {
                    RefreshVectorColorSelectArea(true);
                }
                else if (e.ChangedButton == MouseButton.Right)
                {
                    ExitDrawingMode();
                    OnRefreshVectorColorArea();
                }
            }
        }

        /// <summary>
        /// Only drags with the left button held extend the stroke.
        /// </summary>
        public override void OnTargetMouseMove(object sender, MouseEventArgs e)
        {
            base.OnTargetMouseMove(sender, e);

            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (model != null && model.ToolSelector != VectorColorToolType.None)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    model.IsDrawing = true;
                    RefreshVectorColorSelectArea();
                }
            }
        }

        /// <summary>
        /// The clip receives the mask once per stroke, on left-button release, not on every move.
        /// </summary>
        public override void OnTargetMouseUp(object sender, MouseButtonEventArgs e)
        {
            base.OnTargetMouseUp(sender, e);

            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            if (model != null && model.ToolSelector != VectorColorToolType.None)
            {
                if (e.ChangedButton == MouseButton.Left)
                {
                    AsynBrushMaskToClip();
                    model.IsDrawing = false;
                }
            }
        }

        /// <summary>
        /// Creates a clip brush-mask command for the model's track and clip, carrying
        /// TempVectorColorBrushMask, and runs it through the model's command sequence.
        /// </summary>
        private void AsynBrushMaskToClip()
        {
            var model = DataContext as TimelineMediaEditorModel;
            if (model == null) return;

            var commandRegistry = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ICommandRegistry>();
            var command = commandRegistry.CreateCommand<ISequenceSetClipVectorColorBrushMaskCommand>();
            command.TrackIndex = model.TrackIndex;
            command.ClipIndex = model.ClipIndex;
            command.BrushMask = model.TempVectorColorBrushMask;
            command.SetSequence(model.Sequence.ObjectId);
            command.SetEditMode(model.TimelineModel.EditMode);
            model.CommandSequence.Execute(command);
        }

        /// <summary>
        /// Applies one brush or eraser step from the graph's last two recorded points and updates
        /// the border image and the model's selection state.
        /// </summary>
        private void RefreshVectorColorSelectArea(bool isMouseDown = false)
        {
            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            GraphBase graph = DrawCanvas.GetGraph(0);
            if (graph is VectorColorGraphBrush)
            {
                VectorColorGraphBrush VectorColorGraphBrush = graph as VectorColorGraphBrush;
                // The border buffer is reallocated on every step, so it always matches the
                // canvas's current size.
                VectorColorGraphBrush.AreaBorder = new byte[(int)DrawCanvas.ActualHeight * (int)DrawCanvas.ActualWidth * 4];
                if (VectorColorGraphBrush.VectorColorBrushMask == null || VectorColorGraphBrush.VectorColorBrushMask.Length == 0)
                {
                    // An empty mask is sized from the image, not the canvas, with one byte per
                    // image pixel.
                    VectorColorGraphBrush.VectorColorBrushMask = new byte[model.CurImageHeight * model.CurImageWidth];
                }
                Point mousePoint1;
                Point mousePoint2;
                if (VectorColorGraphBrush.PointList.Count > 1)
                {
                    mousePoint1 = ParsePoint(VectorColorGraphBrush.PointList[VectorColorGraphBrush.PointList.Count - 2]);
                    mousePoint2 = ParsePoint(VectorColorGraphBrush.PointList[VectorColorGraphBrush.PointList.Count - 1]);
                }
                else
                {
                    // With only one recorded point, the segment collapses to that point.
                    mousePoint1 = mousePoint2 = ParsePoint(VectorColorGraphBrush.PointList[VectorColorGraphBrush.PointList.Count - 1]);
                }
                if (isMouseDown)
                {
                    // On mouse-down, both ends are the press point, so the first dab does not join
                    // the previous stroke's last point.
                    mousePoint1 = mousePoint2;
                }
                int[] brushInfo = 
                { 
                    (int)mousePoint1.X,
                    (int)mousePoint1.Y,
                    (int)mousePoint2.X,
                    (int)mousePoint2.Y, 
                    (int)VectorColorGraphBrush.BrushRadius * 2,
                    (int)DrawCanvas.ParseRGB((DrawCanvas.AreaBorderBrush as SolidColorBrush).Color),
                    DrawCanvas.IsShowTranslucentBrush ? 1 : 0
                };
                // Brush maps to 1 and Eraser to 2; any other selection passes 0.
                int toolType = 0;
                if (model.ToolSelector == VectorColorToolType.Brush)
                {
                    toolType = 1;
                }
                else if (model.ToolSelector == VectorColorToolType.Eraser)
                {
                    toolType = 2;
                }
                // Cleared before the call, so a stale 1 from an earlier step cannot remove the
                // graph.
                VectorColorGraphBrush.IsAllErased[0] = 0;
                GraphCalculate_VideoVector_MaskAndBorder(ref VectorColorGraphBrush.VectorColorBrushMask[0], model.CurImageHeight, model.CurImageWidth, brushInfo, ref VectorColorGraphBrush.AreaBorder[0], (int)(DrawCanvas.ActualHeight), (int)(DrawCanvas.ActualWidth), toolType, ref VectorColorGraphBrush.IsAllErased[0]);
                if (VectorColorGraphBrush.IsAllErased[0] == 1)
                {
                    // Erasing everything drops the graph; the next refresh creates a fresh one.
                    model.HasArea = false;
                    DrawCanvas.RemoveAllGraph();
                }
                else
                {
                    model.TempVectorColorBrushMask = VectorColorGraphBrush.VectorColorBrushMask;
                    model.HasArea = true;
                    VectorColorGraphBrush.RefreshDrawing();
                }
            }
        }

        /// <summary>
        /// Scales a canvas point to image pixels, e.g. (50, 25) on a 200 × 100 canvas over a 1920 ×
        /// 1080 image gives (480, 270).
        /// </summary>
        private Point ParsePoint(Point p)
        {
            var model = DataContext as TimelineMediaEditorModel;
            var DrawCanvas = this.DrawCanvas as VectorColorDrawingCanvas;
            return new Point(p.X / DrawCanvas.ActualWidth * model.CurImageWidth, p.Y / DrawCanvas.ActualHeight * model.CurImageHeight);
        }

        /// <summary>
        /// A change reaches the tool only while one is active, and then its cursor is reset as
        /// well.
        /// </summary>
        public double BrushRadius
        {
            get { return _brushRadius; }
            set
            {
                if (_brushRadius != value)
                {
                    _brushRadius = value;
                    if (_curToolIndex >= 0)
                    {
                        SetToolRadius();
                    }
                    OnPropertyChanged("BrushRadius");
                }
            }
        }

        #endregion
        /// <summary>
        /// Casts the radius to int and reapplies the cursor, so the cursor follows the new size; it
        /// expects _curToolIndex to point at a tool.
        /// </summary>
        private void SetToolRadius()
        {
            if (_tools[_curToolIndex] is VectorColorDrawToolBrush)
            {
                (_tools[_curToolIndex] as VectorColorDrawToolBrush).BrushRadius = (int)_brushRadius;
                (_tools[_curToolIndex] as VectorColorDrawToolBrush).SetCursor(DrawCanvas);
            }
            else if (_tools[_curToolIndex] is VectorColorDrawToolEraser)
            {
                (_tools[_curToolIndex] as VectorColorDrawToolEraser).BrushRadius = (int)_brushRadius;
                (_tools[_curToolIndex] as VectorColorDrawToolEraser).SetCursor(DrawCanvas);
            }
        }
    }

    /// <summary>
    /// Yields 1 when the tool type in values[0] equals the CommandParameter of the StateButton in
    /// values[1], otherwise 0. It yields Binding.DoNothing for a null or empty array and 0 while
    /// either input is unset.
    /// </summary>
    public class VectorColorToolTypeToInt : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 1)
            {
                return Binding.DoNothing;
            }
            else if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
            {
                return 0;
            }
            VectorColorToolType toolType = (VectorColorToolType)values[0];
            StateButton button = (StateButton)values[1];
            if (button != null && button.CommandParameter != null && toolType == (VectorColorToolType)button.CommandParameter)
            {
                return 1;
            }
            return 0;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
