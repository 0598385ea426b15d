using System;
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A drag over or a drop on the element of a DropManager. The handlers answer with DropFlags;
    /// None refuses the drop.
    /// </summary>
    public class DropEventArgs : EventArgs
    {
        private readonly DragEventArgs _dragEventArgs;

        public DropEventArgs(DragEventArgs dragEventArgs, object relatedTarget)
        {
            _dragEventArgs = dragEventArgs;
            RelatedTarget = relatedTarget;
        }

        public DragEventArgs DragEventArgs
        {
            get { return _dragEventArgs; }
        }

        /// <summary>
        /// The element under the mouse.
        /// </summary>
        public object RelatedTarget { get; set; }

        public DropFlags DropFlags { get; set; }

        /// <summary>
        /// The flags that the drop feedback shows; the DropFlags when left None.
        /// </summary>
        public DropFlags FeedbackDropFlags { get; set; }

        /// <summary>
        /// Whether the data comes from a drag of the same element.
        /// </summary>
        public bool IsSelfDrop { get; set; }

        public bool Handled { get; set; }
    }
}
