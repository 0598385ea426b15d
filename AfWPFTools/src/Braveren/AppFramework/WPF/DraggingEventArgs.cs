using System;
using System.Windows;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A drag that begins, ends or was refused: the handlers of BeginDrag fill in the data and the
    /// feedback shown under the mouse.
    /// </summary>
    public class DraggingEventArgs : EventArgs
    {
        private readonly MouseEventArgs _mouseEventArgs;
        private readonly Point _startPoint;

        public DraggingEventArgs(MouseEventArgs mouseEventArgs, object relatedSource, Point startPoint)
        {
            _mouseEventArgs = mouseEventArgs;
            _startPoint = startPoint;
            RelatedSource = relatedSource;
            AllowedEffects = DragDropEffects.Copy | DragDropEffects.Move;
            DragFeedbackOpacity = DragManager.DefaultDragFeedbackOpacity;
        }

        public MouseEventArgs MouseEventArgs
        {
            get { return _mouseEventArgs; }
        }

        /// <summary>
        /// Where the mouse was pressed, relative to the dragged element.
        /// </summary>
        public Point StartPoint
        {
            get { return _startPoint; }
        }

        public object RelatedSource { get; set; }

        /// <summary>
        /// The dragged data; no drag starts while it is null.
        /// </summary>
        public IDataObject DataObject { get; set; }

        public DragDropEffects AllowedEffects { get; set; }

        public DragDropEffects Effects { get; set; }

        public UIElement DragFeedback { get; set; }

        public Point DragFeedbackOffset { get; set; }

        public LayoutType DragFeedbackLayoutType { get; set; }

        public double DragFeedbackOpacity { get; set; }
    }
}
