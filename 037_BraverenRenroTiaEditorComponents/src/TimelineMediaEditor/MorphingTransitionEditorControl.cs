using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor
{
    /// <summary>
    /// The morphing transition editor's control (DataContext: the editor model): the preview
    /// (InlayGrid), the start and end frames side by side, each under a drawing canvas that holds
    /// its adjust points as one multi-line (the canvases are named as the model's
    /// OnAdjustPointListChanged expects), the transport buttons and the editor's bottom bar.
    /// </summary>
    internal class MorphingTransitionEditorControl : UserControl
    {
        private readonly MorphingTransitionDrawingCanvas _startCanvas;
        private readonly MorphingTransitionDrawingCanvas _endCanvas;

        public MorphingTransitionEditorControl()
        {
            InlayGrid = new Grid();
            ButtonsHolder = new Border();
            EditorBottomBar = new Border();
            _startCanvas = new MorphingTransitionDrawingCanvas { Name = "StartFrameAdjustPointCanvas" };
            _endCanvas = new MorphingTransitionDrawingCanvas { Name = "EndFrameAdjustPointCanvas" };

            Grid frames = new Grid();
            frames.ColumnDefinitions.Add(new ColumnDefinition());
            frames.ColumnDefinitions.Add(new ColumnDefinition());
            frames.Children.Add(CreateFrame("StartFrame", _startCanvas, 0));
            frames.Children.Add(CreateFrame("EndFrame", _endCanvas, 1));

            Grid root = new Grid();
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddToRow(root, InlayGrid, 0);
            AddToRow(root, frames, 1);
            AddToRow(root, ButtonsHolder, 2);
            AddToRow(root, EditorBottomBar, 3);
            Content = root;
        }

        /// <summary>
        /// Where the editor view puts the preview.
        /// </summary>
        public Grid InlayGrid { get; private set; }

        /// <summary>
        /// Where the editor view puts the transport buttons.
        /// </summary>
        public Border ButtonsHolder { get; private set; }

        /// <summary>
        /// Where the editor view puts the editor's bottom bar.
        /// </summary>
        public Border EditorBottomBar { get; private set; }

        /// <summary>
        /// The editor view that shows this control; null after the view shut down.
        /// </summary>
        public MorphingTransitionEditorView View { get; set; }

        /// <summary>
        /// A new adjust point list of the model is drawn on its frame's canvas.
        /// </summary>
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "AdjustPointList")
                return;
            MorphingTransitionEditorModel model = sender as MorphingTransitionEditorModel;
            if (model == null)
                return;
            ShowPoints(_startCanvas, model.StartFrameAdjustPointList);
            ShowPoints(_endCanvas, model.EndFrameAdjustPointList);
        }

        private static FrameworkElement CreateFrame(string imagePath, MorphingTransitionDrawingCanvas canvas, int column)
        {
            Image image = new Image { Stretch = Stretch.Fill };
            image.SetBinding(Image.SourceProperty, new Binding(imagePath));
            Grid frame = new Grid();
            frame.Children.Add(image);
            frame.Children.Add(canvas);
            // The canvas reports its points relative to its Width and Height, so it follows the frame's size.
            frame.SizeChanged += (s, e) => { canvas.Width = e.NewSize.Width; canvas.Height = e.NewSize.Height; };
            Grid.SetColumn(frame, column);
            return frame;
        }

        private static void AddToRow(Grid grid, UIElement element, int row)
        {
            Grid.SetRow(element, row);
            grid.Children.Add(element);
        }

        // The model's points are relative (0..1); the multi-line holds them in canvas pixels.
        private static void ShowPoints(MorphingTransitionDrawingCanvas canvas, List<Point> relativePoints)
        {
            if (relativePoints == null || double.IsNaN(canvas.Width) || double.IsNaN(canvas.Height))
            {
                canvas.GraphicsObject = null;
            }
            else
            {
                List<Point> points = new List<Point>();
                foreach (Point point in relativePoints)
                    points.Add(new Point(point.X * canvas.Width, point.Y * canvas.Height));
                canvas.GraphicsObject = new GraphicsMultiLine(points, canvas.Width, canvas.Height, canvas.LineWidth, canvas.ObjectColor, canvas.ActualScale);
            }
            canvas.InvalidateVisual();
        }
    }
}
