// Stand-in for the engine's Win32 inlay window host: a plain WPF element that reports the mouse as Win32MouseData.
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.Api;

namespace IVideoEngine
{
    public class Win32Host : FrameworkElement
    {
        /// <summary>
        /// Mouse data no window sends; validation rules filter it out.
        /// </summary>
        public static readonly Win32MouseData InvalidMouseData = new Win32MouseData { wParam = -1, x = -1, y = -1 };

        public static readonly DependencyProperty MouseMoveProperty = DependencyProperty.Register("MouseMove", typeof(Win32MouseData), typeof(Win32Host), new FrameworkPropertyMetadata(InvalidMouseData));

        /// <summary>
        /// The last mouse position over the host, in its own pixels.
        /// </summary>
        public new Win32MouseData MouseMove
        {
            get { return (Win32MouseData)GetValue(MouseMoveProperty); }
            set { SetValue(MouseMoveProperty, value); }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point p = e.GetPosition(this);
            MouseMove = new Win32MouseData { wParam = e.LeftButton == MouseButtonState.Pressed ? 1 : 0, x = (int)p.X, y = (int)p.Y };
        }

        public void SetCursor(IDC_STANDARD_CURSORS cursor)
        {
            switch (cursor)
            {
                case IDC_STANDARD_CURSORS.IDC_IBEAM: Cursor = Cursors.IBeam; break;
                case IDC_STANDARD_CURSORS.IDC_WAIT: Cursor = Cursors.Wait; break;
                case IDC_STANDARD_CURSORS.IDC_CROSS: Cursor = Cursors.Cross; break;
                case IDC_STANDARD_CURSORS.IDC_SIZENWSE: Cursor = Cursors.SizeNWSE; break;
                case IDC_STANDARD_CURSORS.IDC_SIZENESW: Cursor = Cursors.SizeNESW; break;
                case IDC_STANDARD_CURSORS.IDC_SIZEWE: Cursor = Cursors.SizeWE; break;
                case IDC_STANDARD_CURSORS.IDC_SIZENS: Cursor = Cursors.SizeNS; break;
                case IDC_STANDARD_CURSORS.IDC_SIZEALL: Cursor = Cursors.SizeAll; break;
                default: Cursor = Cursors.Arrow; break;
            }
        }
    }
}
