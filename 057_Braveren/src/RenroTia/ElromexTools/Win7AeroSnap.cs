/*
 * Hooks a WPF window's message processing, which requires that the window already has an
 * HwndSource, or the constructor throws. When WM_GETMINMAXINFO arrives, it records the bounds of
 * the screen holding the window. Whenever any message arrives while the window is maximized, it
 * restores the window to Normal and re-centres it within those bounds. The hook and references are
 * dropped on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    public class Win7AeroSnap
    {
        private Rect scrBounds;
        #region 构造函数
        public Win7AeroSnap(Window wnd)
        {
            if (wnd == null)
            {
                throw new ArgumentNullException("wnd null");
            }
            this._wnd = wnd;
            this._wnd.Unloaded += new RoutedEventHandler(wnd_Unloaded);
            // A PresentationSource exists only once the window has been shown, so an earlier call
            // ends in InvalidOperationException.
            this._hwndSource = PresentationSource.FromVisual(this._wnd) as HwndSource;
            if (this._hwndSource == null)
            {
                throw new InvalidOperationException("hwnd source");
            }
            this._hwndSource.AddHook(new HwndSourceHook(this.WndProc));
        }
        #endregion 构造函数
        #region wnd_Unloaded
        private void wnd_Unloaded(Object sender, RoutedEventArgs e)
        {
            this._wnd.Unloaded -= new RoutedEventHandler(wnd_Unloaded);
            // A new delegate for the same instance and method compares equal, so this removes the
            // hook added in the constructor.
            this._hwndSource.RemoveHook(new HwndSourceHook(this.WndProc));
            this._hwndSource = null;
            this._wnd = null;
        }
        #endregion wnd_Unloaded
        #region WndProc
        private IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            // This check runs before the message test, so any message handled while maximized
            // un-maximizes the window. scrBounds is all zeros until the first WM_GETMINMAXINFO
            // arrives.
            if (this._wnd.WindowState == WindowState.Maximized)
            {
                this._wnd.WindowState = WindowState.Normal;

                // A NaN Width means the size comes from layout, so the actual rendered width is
                // used instead.
                double actualWidth = double.IsNaN(_wnd.Width) ? _wnd.ActualWidth : _wnd.Width;
                // Example: screen bounds from X 0 to 1920 and a width of 800 give Left = 0 + (1920
                // - 0 - 800) / 2 = 560.
                _wnd.Left = scrBounds.BottomLeft.X + (scrBounds.BottomRight.X - scrBounds.BottomLeft.X - actualWidth) / 2;
                // Uses the bottom edge as the height span. For example, a bottom of 1080 and a
                // height of 600 give Top = 240.
                _wnd.Top = (scrBounds.BottomRight.Y - _wnd.ActualHeight) / 2;
            }
            if (msg == Win7AeroSnap.WM_GETMINMAXINFO)
            {
                scrBounds = Screen.FromHandle(hwnd).Bounds;
            }
            // handled is never set, so every message still goes on to normal processing.
            return IntPtr.Zero;
        }
        #endregion WndProc

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        #region 成员变量
        private const int SW_RESTORE = 9;//还原窗体
        private const int WM_GETMINMAXINFO = 0x0024;//系统消息，获得最大最小化的窗体信息
        private HwndSource _hwndSource;
        private Window _wnd;
        #endregion 成员变量
    }
}
