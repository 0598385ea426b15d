using System;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A click found by MouseEventsHelper: MouseEvent is the release that ended it.
    /// </summary>
    public class MouseClickHelperEventArgs : EventArgs
    {
        public MouseClickHelperEventArgs(MouseButtonEventArgs mouseEvent)
        {
            MouseEvent = mouseEvent;
        }

        public MouseButtonEventArgs MouseEvent { get; private set; }
    }
}
