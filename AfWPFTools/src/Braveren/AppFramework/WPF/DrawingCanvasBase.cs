using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A surface of graphs, which are its visual children in drawing order; one of them can be
    /// selected. Drawing tools work on it through its mouse events.
    /// </summary>
    public class DrawingCanvasBase : FrameworkElement, IDrawSource
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background", typeof(Brush), typeof(DrawingCanvasBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        protected readonly VisualCollection _graphicsList;
        private int _selectedIndex = -1;

        public DrawingCanvasBase()
        {
            _graphicsList = new VisualCollection(this);
            MouseDown += OnMouseDown;
            MouseMove += OnMouseMove;
            MouseUp += OnMouseUp;
        }

        /// <summary>What the canvas is filled with under its graphs; null: nothing.</summary>
        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            Brush background = Background;
            if (background != null)
            {
                drawingContext.DrawRectangle(background, null, new Rect(RenderSize));
            }
        }

        public int GraphCount
        {
            get { return _graphicsList.Count; }
        }

        public GraphBase GetGraph(int index)
        {
            return index >= 0 && index < _graphicsList.Count ? (GraphBase)_graphicsList[index] : null;
        }

        public void AddGraph(GraphBase graph)
        {
            _graphicsList.Add(graph);
            graph.RefreshDrawing();
        }

        /// <summary>
        /// Puts the graph among the canvas's graphs at the index (drawn over those before it);
        /// the selection stays on the same graph.
        /// </summary>
        public void InsertGraph(GraphBase graph, int index)
        {
            GraphBase selected = GetGraph(_selectedIndex);
            _graphicsList.Insert(index, graph);
            graph.RefreshDrawing();
            _selectedIndex = selected != null ? _graphicsList.IndexOf(selected) : -1;
        }

        public void DeleteGraph(int index)
        {
            GraphBase graph = GetGraph(index);
            if (graph != null)
            {
                DeleteGraph(graph);
            }
        }

        /// <summary>
        /// Takes the graph off the canvas; the selection stays on the same graph.
        /// </summary>
        public void DeleteGraph(GraphBase graph)
        {
            GraphBase selected = GetGraph(_selectedIndex);
            if (_graphicsList.Contains(graph))
            {
                _graphicsList.Remove(graph);
                graph.IsSelected = false;
                _selectedIndex = selected != null ? _graphicsList.IndexOf(selected) : -1;
            }
        }

        /// <summary>
        /// Selects the graph at the index; an index outside the graphs selects none.
        /// </summary>
        public void SelectGraph(int index)
        {
            _selectedIndex = index >= 0 && index < _graphicsList.Count ? index : -1;
            for (int i = 0; i < _graphicsList.Count; i++)
            {
                GraphBase graph = (GraphBase)_graphicsList[i];
                if (graph.IsSelected != (i == _selectedIndex))
                {
                    graph.IsSelected = i == _selectedIndex;
                    graph.RefreshDrawing();
                }
            }
        }

        public void RemoveAllGraph()
        {
            _graphicsList.Clear();
            _selectedIndex = -1;
        }

        /// <summary>
        /// The hit of the topmost graph at the point, with its index.
        /// </summary>
        public BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            for (int i = _graphicsList.Count - 1; i >= 0; i--)
            {
                BraverenDrawHitResultStruct result = ((GraphBase)_graphicsList[i]).MakeHitTest(point);
                if (result.Result != HitResult.None)
                {
                    result.GraphIndex = i;
                    return result;
                }
            }
            BraverenDrawHitResultStruct miss = new BraverenDrawHitResultStruct();
            miss.HitHandleNumber = -1;
            miss.GraphIndex = -1;
            return miss;
        }

        protected override int VisualChildrenCount
        {
            get { return _graphicsList.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _graphicsList[index];
        }

        /// <summary>
        /// The canvas's own mouse handling; the drawing tools listen to its mouse events.
        /// </summary>
        protected virtual void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        protected virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        protected virtual void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            ResizeGraphClipOnRenderSizeChanged(sizeInfo);
        }

        /// <summary>
        /// Lets the graphs follow a new size of the canvas.
        /// </summary>
        protected virtual void ResizeGraphClipOnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            foreach (GraphBase graph in _graphicsList)
            {
                graph.OnDrawCanvasSizeChanged(sizeInfo);
            }
        }
    }
}
