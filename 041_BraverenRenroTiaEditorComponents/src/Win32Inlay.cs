/*
 * Embeds a separate Win32 window in WPF by reparenting it under this HwndHost's own window with
 * user32 SetParent. The handle can be set before or after the host window exists. BuildWindowCore
 * adopts a handle that is already set, and the Win32Handle setter moves windows only while the
 * host window exists. DestroyWindowCore makes the hosted window top-level again instead of
 * destroying it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Hosts the player's own video window (Win32Handle) inside a BraverenInlay, for the
    /// Win32 display mode.
    /// </summary>
    internal class Win32Inlay : HwndHost
    {
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        public BraverenInlay _BraverenInlay;
        private IntPtr _win32Handle;
        private bool _enable;

        public IntPtr Win32Handle
        {
            get { return _win32Handle; }
            set
            {
                if (_win32Handle == value)
                    return;
                // Handle is Zero until the host has been built. In that case nothing is reparented
                // here and BuildWindowCore does it later. Otherwise the old window is detached
                // before the new one is attached.
                IntPtr parent = Handle;
                if (_win32Handle != IntPtr.Zero && parent != IntPtr.Zero)
                    SetParent(_win32Handle, IntPtr.Zero);
                _win32Handle = value;
                if (_win32Handle != IntPtr.Zero && parent != IntPtr.Zero)
                    SetParent(_win32Handle, parent);
            }
        }

        /// <summary>
        /// Shows or hides the hosted window.
        /// </summary>
        public bool bEnable
        {
            get { return _enable; }
            set
            {
                _enable = value;
                // Hidden, not Collapsed, keeps the host's layout size while the window is not
                // shown.
                Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public Size InlaySize
        {
            get { return new Size(Width, Height); }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public void Refresh()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Returns the hosted window itself as the host's window. With no handle set, the result
        /// wraps IntPtr.Zero.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            if (_win32Handle != IntPtr.Zero)
                SetParent(_win32Handle, hwndParent.Handle);
            return new HandleRef(this, _win32Handle);
        }

        /// <summary>
        /// A null new parent makes the window top-level, so it is not destroyed along with the
        /// host.
        /// </summary>
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            if (hwnd.Handle != IntPtr.Zero)
                SetParent(hwnd.Handle, IntPtr.Zero);
        }
    }
}
