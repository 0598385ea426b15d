/*
 * A WPF canvas that shows shapes held in a private VisualCollection as its visual children and
 * sends left-button mouse input to the Tool object for the current ShapeToolType. Dependency
 * properties hold the tool, scale, dirty flag, line width and color, and a change of ActualScale
 * is passed to the first shape. The only shown way to add a shape is the GraphicsObject setter,
 * which clears the list first, so the canvas holds at most one shape. Pressing Escape, or losing
 * mouse capture while the canvas still reports capture, cancels the current operation. That
 * discards the shape when a drawing tool is active, switches back to Pointer and releases capture.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Overriding VisualChildrenCount and GetVisualChild means WPF renders and hit-tests only the
    /// entries of graphicsList, not the usual Children of Canvas.
    /// </summary>
    public class DrawingCanvas : System.Windows.Controls.Canvas
    {
        #region DataMembers

        /// <summary>
        /// Holds the collection of graphics.
        /// </summary>
        private VisualCollection graphicsList;
        /// <summary>
        /// These fields are assigned once, in the static constructor, and the instance properties
        /// below wrap GetValue and SetValue on them.
        /// </summary>
        public static readonly DependencyProperty ToolProperty;
        public static readonly DependencyProperty ActualScaleProperty;
        public static readonly DependencyProperty IsDirtyProperty;
        public static readonly DependencyProperty LineWidthProperty;
        public static readonly DependencyProperty ObjectColorProperty;
        /// <summary>
        /// A plain field with no change notification; the Tool setter clears it each time Pointer
        /// is chosen.
        /// </summary>
        private bool _shapeButtonEnable;

        /// <summary>
        /// Indexed by ShapeToolType cast to int and sized by Max. A slot left unfilled stays
        /// null, and the mouse handlers return early for a null entry.
        /// </summary>
        protected Tool[] tools = new Tool[(int)ShapeToolType.Max];
        /// <summary>
        /// This instance is also stored in the Pointer slot of tools, so both references point to
        /// the same object.
        /// </summary>
        protected ToolPointer toolPointer = new ToolPointer();
        /// <summary>
        /// Raised on every set of IsDirty, including a set that does not change the value.
        /// </summary>
        public static readonly RoutedEvent IsDirtyChangedEvent;

        /// <summary>
        /// Only stored and returned through Wasmove; nothing in this class reads it.
        /// </summary>
        private bool wasMove = false;
        /// <summary>
        /// Starts at -1; this class only stores it and exposes it through HandleNumber.
        /// </summary>
        private int _handleNumber = -1;
       
        #endregion

        /// <summary>
        /// Passing this to the VisualCollection makes each added shape a visual child of this
        /// canvas. Each shape type gets one shared tool instance, and the input handlers are wired
        /// here.
        /// </summary>
        public DrawingCanvas()
        {		
            // Create empty graphics list
            graphicsList = new VisualCollection(this);

            // Create the tools
            tools[(int)ShapeToolType.Pointer] = toolPointer;
            tools[(int)ShapeToolType.Rectangle] = new ToolRectangle();
            tools[(int)ShapeToolType.Ellipse] = new ToolEllipse();
            tools[(int)ShapeToolType.Line] = new ToolLine();
            	
			// Expands function
			tools[(int)ShapeToolType.Hexagon] = new ToolHexagon();
            tools[(int)ShapeToolType.Triangle] = new ToolTriangle();
			
			tools[(int)ShapeToolType.Pentagon] = new ToolPentagon();
            tools[(int)ShapeToolType.Pentacle] = new ToolPentacle();
			tools[(int)ShapeToolType.Hexagram] = new ToolHexagram();
            tools[(int)ShapeToolType.Star] = new ToolStar();
            tools[(int)ShapeToolType.Arrow] = new ToolArrow();
            tools[(int)ShapeToolType.Curve] = new ToolCurve();
            tools[(int)ShapeToolType.Heart] = new ToolHeart();			
			tools[(int)ShapeToolType.Moon] = new ToolMoon();
			tools[(int)ShapeToolType.MultiLine] = new ToolMultiLine();

            // Set up the event handlers
            base.FocusVisualStyle = null; // disable display of focus
            // The Loaded handler turns on Focusable. Without it, the Focus call in MouseDown would
            // fail and the Escape key would never reach KeyDown.
            base.Loaded += new RoutedEventHandler(DrawingCanvas_Loaded);

            // Add mouse event handlers for the canvas
            base.MouseDown += new MouseButtonEventHandler(DrawingCanvas_MouseDown);
            base.MouseMove += new MouseEventHandler(DrawingCanvas_MouseMove);
            base.MouseUp += new MouseButtonEventHandler(DrawingCanvas_MouseUp);

            // Add Key event handlers for the canvas
            base.KeyDown += new KeyEventHandler(DrawingCanvas_KeyDown);

            // Add Mouse event handlers for the canvas
            base.LostMouseCapture += new MouseEventHandler(DrawingCanvas_LostMouseCapture);

            // Add Key event handlers for the canvas
            base.KeyUp += new KeyEventHandler(DrawingCanvas_KeyEventHandle);

            // Add SizeChanged event handlers for the canvas
            base.SizeChanged += new SizeChangedEventHandler(DrawingCanvas_SizeChanged);

        }

        /// <summary>
        /// Registers the properties with defaults of Pointer, scale 1.0, not dirty, width 2.0 and
        /// white, and registers the bubbling dirty-change event.
        /// </summary>
        static DrawingCanvas()
        {
            PropertyMetadata newPropertyMetadata;

            newPropertyMetadata = new PropertyMetadata(ShapeToolType.Pointer);
            ToolProperty = DependencyProperty.Register("Tool",
                       typeof(ShapeToolType), typeof(DrawingCanvas), newPropertyMetadata);

            // Only ActualScale, LineWidth and ObjectColor have change callbacks; Tool and IsDirty
            // do their side effects in their CLR setters instead.
            newPropertyMetadata = new PropertyMetadata(1.0, new PropertyChangedCallback(ActualScaleChanged));
            ActualScaleProperty = DependencyProperty.Register("ActualScale",
                       typeof(double), typeof(DrawingCanvas), newPropertyMetadata);

            newPropertyMetadata = new PropertyMetadata(false);
            IsDirtyProperty = DependencyProperty.Register("IsDirty",
                       typeof(Boolean), typeof(DrawingCanvas), newPropertyMetadata);

            newPropertyMetadata = new PropertyMetadata(2.0, new PropertyChangedCallback(LineWidthChanged));
            LineWidthProperty = DependencyProperty.Register("LineWidth",
                        typeof(double), typeof(DrawingCanvas), newPropertyMetadata);

            newPropertyMetadata = new PropertyMetadata(Color.FromRgb(255, 255, 255), new PropertyChangedCallback(ObjectColorChanged));
            ObjectColorProperty = DependencyProperty.Register("ObjectColor",
                        typeof(Color), typeof(DrawingCanvas), newPropertyMetadata);
			
            // Bubbling routing lets parent elements handle the event that the IsDirty setter
            // raises.
            IsDirtyChangedEvent = EventManager.RegisterRoutedEvent("IsDirtyChangedChanged",
                RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DrawingCanvas));
        }
		
        /// <summary>
        /// Writes go straight to the field, so setting the same value twice has no further effect.
        /// </summary>
        public bool ShapeButtonEnable
        {
             get
             {
                 return _shapeButtonEnable;
             }

             set 
             {
                 if    (_shapeButtonEnable != value )
                 {
                      _shapeButtonEnable = value;
                 }
             }
        }
		
        #region Properties

        /// <summary>
        /// Gets and sets which tool is current using.
        /// </summary>
        public ShapeToolType Tool
        {
            get { return (ShapeToolType)GetValue(ToolProperty); }
            set
            {

                // Values outside 0..Max-1 are ignored silently. This keeps the tools[]
                // indexing below in range.
                if ((int)value >= 0 && (int)value < (int)ShapeToolType.Max)
                {

                    // The value is stored before SetParameter and SetCursor run, so this.Tool
                    // already reads back the new tool there.
                    SetValue(ToolProperty, value);

                    // SetParameter is an empty virtual hook here; subclasses may react to the
                    // "ToolSelector" name.
                    SetParameter("ToolSelector", this.Tool);


                    // Set the cursor
                    tools[(int)this.Tool].SetCursor(this);

                    if (value == ShapeToolType.Pointer)
                    {
                        ShapeButtonEnable = false;
                    }
                }
            }
        }

        public double ActualScale
        {
            get { return (double)GetValue(ActualScaleProperty); }
            set { SetValue(ActualScaleProperty, value); }
        }

        /// <summary>
        /// Reads the new scale back from the canvas rather than from args, and applies it only to
        /// the first shape. The GraphicsBase ActualScale setter then redraws that shape.
        /// </summary>
        private static void ActualScaleChanged(DependencyObject property,
                                  DependencyPropertyChangedEventArgs args)
        {

            DrawingCanvas newDrawingCanvas = property as DrawingCanvas;
            double newActualScale = newDrawingCanvas.ActualScale;

            if (newDrawingCanvas.GraphicsObject != null)
            {
                newDrawingCanvas.GraphicsObject.ActualScale = newActualScale;
            }

        }

        public bool IsDirty
        {
            get { return (bool)GetValue(IsDirtyProperty); }

            // Each set raises IsDirtyChangedEvent from this canvas, so handlers are notified even
            // when the flag did not change.
            internal set
            {
                SetValue(IsDirtyProperty, value);
                RoutedEventArgs eventArg = new RoutedEventArgs(IsDirtyChangedEvent);
                RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// Gets and sets the line width for the shape of each graphics object
        /// </summary>
        public double LineWidth
        {
            get { return (double)GetValue(LineWidthProperty); }
            set { SetValue(LineWidthProperty, value); }
        }

        private static void LineWidthChanged(DependencyObject property,
                                  DependencyPropertyChangedEventArgs args)
        {
            DrawingCanvas dc = property as DrawingCanvas;
        }

        /// <summary>
        /// Gets and sets the color for the shape of each graphics object
        /// </summary>
        public Color ObjectColor
        {
            get { return (Color)GetValue(ObjectColorProperty); }
            set { SetValue(ObjectColorProperty, value); }
        }

        private static void ObjectColorChanged(DependencyObject property,
                                  DependencyPropertyChangedEventArgs args)
        {
            DrawingCanvas dc = property as DrawingCanvas;
        }

        #endregion

        #region Events
        /// <summary>
        /// The Constructor registers this event id
        /// </summary>
        public event RoutedEventHandler IsDirtyChanged
        {
            // The add and remove accessors forward to the routed handler store, so handlers
            // attached here receive the events raised with RaiseEvent.
            add { base.AddHandler(IsDirtyChangedEvent, value); }
            remove { base.RemoveHandler(IsDirtyChangedEvent, value); }
        }
        #endregion

        #region Methods
        public void Draw(DrawingContext drawingContext)
        {
            // Passing false leaves the selection trackers in the output.
            Draw(drawingContext, false);
        }

        /// <summary>
        /// Draw the graphics object to the provided drawing context, selection mark option
        /// </summary>
        public void Draw(DrawingContext drawingContext, bool withSelection)
        {
            // Holds one shape's IsSelected flag while that shape is drawn without its tracker.
            bool tempbool = false;

            foreach (GraphicsBase graphicsBase in graphicsList)
            {
                if (withSelection)
                {
                    // GraphicsBase.Draw draws the tracker only when IsSelected is true, so
                    // clearing the flag hides it in this output. Setting IsSelected also calls
                    // RefreshDrawing, so each shape re-renders its own visual before and after
                    // this draw.
                    tempbool = graphicsBase.IsSelected;
                    graphicsBase.IsSelected = false;
                }
                graphicsBase.Draw(drawingContext);
                if (withSelection)
                {
                    graphicsBase.IsSelected = tempbool;
                }
            }
        }

        public void Clear()
        {
            graphicsList.Clear();

            // Resetting the tool also runs the Tool setter's side effects: the pointer cursor is
            // set and ShapeButtonEnable is cleared.
            Tool = ShapeToolType.Pointer;
        }

        /// <summary>
        /// Sets a clipping region for all graphics objects to the
        /// Canvas area to prevent any graphics object to be drawn outside the
        /// boundaires of the canvas
        /// </summary>
        public void RefreshClip()
        {
            foreach (GraphicsBase graphicsBase in graphicsList)
            {
                // The clip uses the canvas's current size in its own coordinates, so it must be
                // recomputed after a resize. Setting ActualScale also redraws each shape.
                graphicsBase.Clip = new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight));
                graphicsBase.ActualScale = this.ActualScale;
            }
        }


        public void RemoveClip()
        {
            foreach (GraphicsBase graphicsBase in graphicsList)
            {
                // A null Clip lets a shape draw beyond the canvas bounds again.
                graphicsBase.Clip = null;
            }
        }
        #endregion

        public bool Wasmove
        {
            get
            {
                return wasMove;
            }

            set
            {
                if (wasMove != value)
                {
                    wasMove = value;
                }
            }
        }

        public int HandleNumber
        {
            get
            {
                return _handleNumber;
            }

            set
            {
                if (_handleNumber != value)
                {
                    _handleNumber = value;
                }
            }
        }

        internal GraphicsBase this[int index]
        {
            get
            {
                // Returns null for an out-of-range index instead of throwing, unlike
                // GetVisualChild.
                if (index < 0 || index >= Count)
                {
                    return null;
                }
                else
                {
                    return (GraphicsBase)graphicsList[index];
                }
            }
        }

        /// <summary>
        /// The getter returns the first element or null. The setter empties the list before adding,
        /// so assigning null removes the current shape.
        /// </summary>
        public GraphicsBase GraphicsObject
        {
            get
            {
                if (graphicsList.Count >= 1)
                {
                    return graphicsList[0] as GraphicsBase;
                }
                else
                    return null;

            }

            set
            {
                graphicsList.Clear();
                if (value != null)
                    graphicsList.Add(value);
            }
        }

        internal int Count
        {
            get
            {
                return graphicsList.Count;
            }
        }

        /// <summary>
        /// Counts by scanning the whole list on every read; the result is never larger than Count.
        /// </summary>
        internal int SelectionCount
        {
            get
            {
                int SelectionSum = 0;
                foreach (GraphicsBase graphicsBase in graphicsList)
                {
                    if (graphicsBase.IsSelected)
                    {
                        SelectionSum++;
                    }
                }
                return SelectionSum;
            }
        }

        /// <summary>
        /// A lazy iterator that reads the list only when it is enumerated, not when the property is
        /// read.
        /// </summary>
        internal IEnumerable<GraphicsBase> Selection
        {
            get
            {
                foreach (GraphicsBase graphicsBase in this.graphicsList)
                {
                    if (graphicsBase.IsSelected)
                    {
                        yield return graphicsBase;
                    }
                }
            }
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return graphicsList.Count;
            }
        }

        /// <summary>
        /// WPF calls this with index from 0 to VisualChildrenCount-1, and any other value throws.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= graphicsList.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return graphicsList[index];
        }


        #region Event Handlers

        protected virtual void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A null slot means no tool is set for this ShapeToolType, so the input is ignored.
            if (tools[(int)Tool] == null)
            {
                return;
            }

            // Taking keyboard focus here lets an Escape press during a drag reach
            // DrawingCanvas_KeyDown.
            this.Focus();

            if (e.ChangedButton == MouseButton.Left)
            {
                tools[(int)Tool].OnMouseDown(this, e);
            }
        }

        /// <summary>
        /// Moves go to the tool only while the middle and right buttons are both released; the left
        /// button can be up or down. Otherwise the default cursor is shown.
        /// </summary>
        protected virtual void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (tools[(int)Tool] == null)
            {
                return;
            }

            if ((e.MiddleButton == MouseButtonState.Released) && (e.RightButton == MouseButtonState.Released))
            {
                tools[(int)Tool].OnMouseMove(this, e);
            }
            else
            {
                this.Cursor = HelperFunctions.DefaultCursor;
            }
        }

        protected virtual void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (tools[(int)Tool] == null)
            {
                return;
            }

            // Only a left-button release is forwarded, which matches the left-only press
            // forwarding in MouseDown.
            if (e.ChangedButton == MouseButton.Left)
            {
                tools[(int)Tool].OnMouseUp(this, e);
            }
        }

        /// <summary>
        /// Set the focusable to true and allow the drop
        /// </summary>
        protected virtual void DrawingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focusable = true;
            this.AllowDrop = true;
        }

        /// <summary>
        /// The cancel runs only if the canvas still reports mouse capture when this event arrives.
        /// </summary>
        private void DrawingCanvas_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (this.IsMouseCaptured)
            {
                CancelCurrentOperation();
            }
        }

        private void DrawingCanvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels only during a captured operation; otherwise the key is left alone.
            if (e.Key == Key.Escape && this.IsMouseCaptured)
            {
                CancelCurrentOperation();
            }
        }

        /// <summary>
        /// Override to allow subclasses to handle this event
        /// </summary>
        protected virtual void DrawingCanvas_KeyEventHandle(object sender, KeyEventArgs e)
        {

        }

        protected virtual void DrawingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only a selected first shape is updated. It receives the new canvas size in canvasW
            // and canvasH and is redrawn.
            if (GraphicsObject != null && GraphicsObject.IsSelected)
            {
                GraphicsObject.canvasW = this.ActualWidth;
                GraphicsObject.canvasH = this.ActualHeight;
                this.GraphicsObject.RefreshDrawing();
            }
        }

        #endregion

        #region Helper methods
        private void CancelCurrentOperation()
        {
            // Any tool other than Pointer counts as an unfinished drawing. For example, pressing
            // Escape while drawing an ellipse removes that ellipse, but with Pointer active the
            // shape stays.
            if (
                Tool != ShapeToolType.Pointer
                && Tool > ShapeToolType.Pointer
                && Tool < ShapeToolType.Max)
            {
                if (GraphicsObject != null)
                {
                    GraphicsObject = null;
                }
            }

            // Switching to Pointer runs the Tool setter, which sets the pointer cursor and clears
            // ShapeButtonEnable before capture is released.
            Tool = ShapeToolType.Pointer;
            ReleaseMouseCapture();
            Cursor = HelperFunctions.DefaultCursor;

        }
        #endregion

        /// <summary>
        /// An empty hook that the Tool setter calls with "ToolSelector"; subclasses override it to
        /// react to parameter changes.
        /// </summary>
        public virtual void SetParameter(string parameterName, object value)
        {
        }
    }
}
