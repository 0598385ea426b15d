using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The mouse position, also during a drag, when WPF does not update it.
    /// </summary>
    public static class MouseUtil
    {
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        /// <summary>
        /// The cursor position relative to the visual.
        /// </summary>
        public static Point GetPosition(Visual relativeTo)
        {
            POINT point;
            if (PresentationSource.FromVisual(relativeTo) == null || !GetCursorPos(out point))
            {
                IInputElement element = relativeTo as IInputElement;
                return element != null ? Mouse.GetPosition(element) : new Point();
            }
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }
    }
}
