using System;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Asks whether a drag may start from the pressed element.
    /// </summary>
    public class CanDragEventArgs : EventArgs
    {
        private readonly MouseButtonEventArgs _mouseButtonEventArgs;

        public CanDragEventArgs(MouseButtonEventArgs mouseButtonEventArgs, object relatedSource)
        {
            _mouseButtonEventArgs = mouseButtonEventArgs;
            RelatedSource = relatedSource;
        }

        public MouseButtonEventArgs MouseButtonEventArgs
        {
            get { return _mouseButtonEventArgs; }
        }

        /// <summary>
        /// The pressed element.
        /// </summary>
        public object RelatedSource { get; set; }

        public bool CanDrag { get; set; }

        /// <summary>
        /// When set on a refused drag, no NoDrag event follows.
        /// </summary>
        public bool WantNoDragEvent { get; set; }

        public bool Handled { get; set; }
    }
}
