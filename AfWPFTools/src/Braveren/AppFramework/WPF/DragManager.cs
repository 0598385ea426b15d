using System.Windows;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Makes an element a drag source: a press asks CanDrag, moving the pressed mouse past the
    /// system drag distance raises BeginDrag, whose handlers give the data, and runs the drag;
    /// EndDrag and DragEnded follow. A press released without a drag raises NoDrag when asked for.
    /// </summary>
    public class DragManager
    {
        public const double DefaultDragFeedbackOpacity = 0.7;

        public static readonly RoutedEvent RequestBeginDragEvent = EventManager.RegisterRoutedEvent(
            "RequestBeginDrag", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DragManager));

        private readonly UIElement _element;
        private CanDragEventArgs _pressed;
        private Point _startPoint;

        public DragManager(UIElement element)
        {
            _element = element;
            DragFeedbackOpacity = DefaultDragFeedbackOpacity;
            _element.PreviewMouseLeftButtonDown += OnMouseLeftButtonDown;
            _element.PreviewMouseMove += OnMouseMove;
            _element.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;
            _element.AddHandler(RequestBeginDragEvent, new RoutedEventHandler(OnRequestBeginDrag));
        }

        public event CanDragEventHandler CanDrag;

        public event DraggingEventHandler BeginDrag;

        public event DraggingEventHandler EndDrag;

        public event DraggingEventHandler NoDrag;

        /// <summary>
        /// Raised when any drag ends.
        /// </summary>
        public static event DraggingEventHandler DragEnded;

        public static event QueryContinueDragEventHandler QueryContinueDrag;

        /// <summary>
        /// The element of the drag that runs now; null while none does.
        /// </summary>
        internal static UIElement CurrentDragSource { get; private set; }

        /// <summary>
        /// The feedback element of the drag that runs now.
        /// </summary>
        public static UIElement AttachedDragFeedback { get; private set; }

        /// <summary>
        /// When set, shown instead of the feedback that the BeginDrag handlers give.
        /// </summary>
        public static UIElement DragFeedbackOverride { get; set; }

        public static Point? DragFeedbackOverrideOffset { get; set; }

        public double DragFeedbackOpacity { get; set; }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CanDragEventArgs args = new CanDragEventArgs(e, e.OriginalSource);
            if (CanDrag != null)
            {
                CanDrag(this, args);
            }
            _pressed = args;
            _startPoint = e.GetPosition(_element);
        }

        /// <summary>
        /// An element inside asks for a drag from its press.
        /// </summary>
        private void OnRequestBeginDrag(object sender, RoutedEventArgs e)
        {
            RequestBeginDragEventArgs request = e as RequestBeginDragEventArgs;
            if (request != null && request.MouseDownEventArgs != null)
            {
                OnMouseLeftButtonDown(sender, request.MouseDownEventArgs);
                e.Handled = true;
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CanDragEventArgs pressed = _pressed;
            _pressed = null;
            if (pressed != null && pressed.WantNoDragEvent && NoDrag != null)
            {
                NoDrag(this, new DraggingEventArgs(e, pressed.RelatedSource, _startPoint));
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_pressed == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector moved = e.GetPosition(_element) - _startPoint;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            CanDragEventArgs pressed = _pressed;
            _pressed = null;
            if (!pressed.CanDrag)
            {
                return;
            }
            DraggingEventArgs args = new DraggingEventArgs(e, pressed.RelatedSource, _startPoint);
            args.DragFeedbackOpacity = DragFeedbackOpacity;
            if (BeginDrag != null)
            {
                BeginDrag(this, args);
            }
            if (args.DataObject == null)
            {
                return;
            }
            RunDrag(args);
        }

        private void RunDrag(DraggingEventArgs args)
        {
            CurrentDragSource = _element;
            AttachedDragFeedback = DragFeedbackOverride ?? args.DragFeedback;
            _element.QueryContinueDrag += OnQueryContinueDrag;
            try
            {
                args.Effects = DragDrop.DoDragDrop(_element, args.DataObject, args.AllowedEffects);
            }
            finally
            {
                _element.QueryContinueDrag -= OnQueryContinueDrag;
                CurrentDragSource = null;
                AttachedDragFeedback = null;
            }
            if (EndDrag != null)
            {
                EndDrag(this, args);
            }
            if (DragEnded != null)
            {
                DragEnded(this, args);
            }
        }

        private static void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (QueryContinueDrag != null)
            {
                QueryContinueDrag(sender, e);
            }
        }

        /// <summary>
        /// Asks the elements above the sender to begin a drag.
        /// </summary>
        public class RequestBeginDragEventArgs : RoutedEventArgs
        {
            public RequestBeginDragEventArgs(RoutedEvent routedEvent)
                : base(routedEvent)
            {
            }

            /// <summary>
            /// The press that the drag begins from.
            /// </summary>
            public MouseButtonEventArgs MouseDownEventArgs { get; set; }
        }
    }
}
