using Braveren.AppFramework.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Class to customize the WPF Window class so that we can add
    /// functionality such as maximize button, preventing minimize, change window
    /// state.
    /// </summary>
    public class CustomWindowBase: Window
    {
        /// <summary>
        /// SourceInitialized is the first point where the window has an HWND, which the registry
        /// and the hook both need.
        /// </summary>
        public CustomWindowBase()
        {
            SourceInitialized += Window_SourceInitialized;
            Closed += WindowBase_Closed;
            StateChanged += Window_StateChanged;
            this.Loaded += WindowBase_Loaded;
        }

        /// <summary>
        /// This Static Boolean will be attached to the MaxMinButton control of the sub-class
        /// that is used, and the general purpose of this class is to allow/disallow the maximization
        /// of the window.  Disallow the maximization by setting this flag value to false, else allow it.
        /// </summary>
        private static readonly DependencyProperty CanMaximizeProperty = DependencyProperty.Register(
                    "CanMaximize", typeof(bool), typeof(CustomWindowBase),
                                new UIPropertyMetadata(true));

        /// <summary>
        /// This method allows/disallows the window to maximize on certain monitors.
        /// </summary>
        public bool CanMaximize
        {
            get { return (bool)GetValue(CanMaximizeProperty); }
            set { SetValue(CanMaximizeProperty, value); }
        }

        /// <summary>
        /// This method starts the WindowProc that prevents a window to maximize.  This is needed
        /// to be able to run the WindowProc to get the handle of the window.
        /// </summary>
        /// <param name="sender">The object causing this method to be activated</param>
        /// <param name="e">EventArgs containing the description of the event causing this method to be called.</param>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            //Get the handle
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            //Add the handle to the windows dictionary
            windows.Add(handle, this);

            // This is kept for converting between device pixels and WPF units while sizing.
            m_HwndSource = HwndSource.FromHwnd(handle);

            //Hook the window procedure to limit the window size
            HwndSource source = HwndSource.FromHwnd(handle);
            // The window is registered before the hook goes in, so the first WM_GETMINMAXINFO the
            // hook sees already finds it in the dictionary.
            source.AddHook(WindowProc);
            // StateChanged only reports later changes, so the starting state is copied here.
            IsMaximized = this.WindowState == WindowState.Maximized;

        }

        //put these here because I was having issues on 4k screen with scree height not returning correctly
        [DllImport("user32")]
        internal static extern bool GetMonitorInfo(IntPtr hMonitor, CustomWindowBase.MONITORINFO lpmi);

        /// <summary>
        /// MONITOR_DEFAULTTONULL gives zero when the window touches no monitor;
        /// MONITOR_DEFAULTTONEAREST always picks the closest one.
        /// </summary>
        [DllImport("User32")]
        internal static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        const int MONITOR_DEFAULTTONULL = 0;
        const int MONITOR_DEFAULTTONEAREST = 2;

        /// <summary>
        /// This is the WindowProc that processes the dis-allowing of window maximize into
        /// parts.
        /// </summary>
        /// <param name="hwnd">The handle of the window</param>
        /// <param name="msg">The message</param>
        /// <param name="wParam">The Window message wParam value</param>
        /// <param name="lParam">The window message lParam value</param>
        /// <param name="handled">Whether the message is handled by this method</param>
        /// <returns>Whether the window procedure was or was not processed.</returns>
        protected virtual IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // handled is set so WPF does not replace the values written back into lParam.
                // WM_SIZING leaves handled false, so the default processing still sees the edited
                // rectangle.
                case WM_GETMINMAXINFO: //0x0024
                    {
                        WmGetMinMaxInfo(hwnd, lParam);
                        handled = true;
                    }
                    break;
                case WM_SIZING: //0x0214
                    {
                        if (null != m_HwndSource)
                        {
                            //Marshall decoding of lParam to wRECT
                            wRECT rc = (wRECT)Marshal.PtrToStructure(lParam, typeof(wRECT));

                            //Decode the sizing edge to check for movement
                            //Force the window size before it is resized in order to prevent sizing errors and visual artifacts
                            Point ptWinSizeScaled = new Point((rc.Right - rc.Left), (rc.Bottom - rc.Top));
                            Point ptWinSizeClipped = ptWinSizeScaled;
                            //Scale the max allowed size to the screen
                            Point ptMaxSizeScaled = m_HwndSource.CompositionTarget.TransformToDevice.Transform(new Point(MaxWidth, MaxHeight));

                            // A limit of 0 or infinity (the WPF default) leaves that axis alone,
                            // so its difference is 0.
                            if (MaxWidth > 0 && !double.IsInfinity(MaxWidth))
                            {
                                ptWinSizeClipped.X = Math.Min(ptWinSizeScaled.X, ptMaxSizeScaled.X);
                            }
                            if (MaxHeight > 0 && !double.IsInfinity(MaxHeight))
                            {
                                ptWinSizeClipped.Y = Math.Min(ptWinSizeScaled.Y, ptMaxSizeScaled.Y);
                            }

                            //Figure out whether we need to clip the width/height or both of them
                            Int32 nDifWidth = (Int32)ptWinSizeScaled.X - (Int32)ptWinSizeClipped.X;
                            // A positive difference pulls the dragged edge inward and a negative
                            // one pushes it outward. For example, 1200 wide against 1000 gives
                            // 200, so a left-edge drag moves Left 200 to the right.
                            Int32 nDifHeight = (Int32)ptWinSizeScaled.Y - (Int32)ptWinSizeClipped.Y;

                            // wParam names the edge being dragged. Only that edge is changed, so
                            // the opposite edge stays where the user left it.
                            switch ((Int32)wParam)
                            {
                                case (int)WMSZ.LEFT:
                                    {
                                        rc.Left = rc.Left + nDifWidth;
                                    }
                                    break;
                                case (int)WMSZ.RIGHT:
                                    {
                                        rc.Right = rc.Right - nDifWidth;
                                    }
                                    break;
                                case (int)WMSZ.TOP:
                                    {
                                        rc.Top = rc.Top + nDifHeight;
                                    }
                                    break;
                                case (int)WMSZ.BOTTOM:
                                    {
                                        rc.Bottom = rc.Bottom - nDifHeight;
                                    }
                                    break;
                                case (int)WMSZ.BOTTOMLEFT:
                                    {
                                        rc.Bottom = rc.Bottom - nDifHeight;
                                        rc.Left = rc.Left + nDifWidth;
                                    }
                                    break;
                                case (int)WMSZ.BOTTOMRIGHT:
                                    {
                                        rc.Bottom = rc.Bottom - nDifHeight;
                                        rc.Right = rc.Right - nDifWidth;
                                    }
                                    break;
                                case (int)WMSZ.TOPLEFT:
                                    {
                                        rc.Top = rc.Top + nDifHeight;
                                        rc.Left = rc.Left + nDifWidth;
                                    }
                                    break;
                                case (int)WMSZ.TOPRIGHT:
                                    {
                                        rc.Top = rc.Top + nDifHeight;
                                        rc.Right = rc.Right - nDifWidth;
                                    }
                                    break;
                            }

                            //Marshall encodeing of wRECT to lParam
                            Marshal.StructureToPtr(rc, lParam, true);
                        }
                    }
                    break;
                case WM_EXITSIZEMOVE: //0x0232
                    break;
            }
            // Zero is returned for every message; only handled decides whether WPF keeps
            // processing.
            return IntPtr.Zero;
        }

        /// <summary>
        /// This method prevents some of the window's GetMinMaxInfo in order
        /// for the work to prevent the maximization of the window
        /// </summary>
        /// <param name="hwnd">The handle of the wndow</param>
        /// <param name="lParam">The window message lParam value</param>
        private void WmGetMinMaxInfo(System.IntPtr hwnd, System.IntPtr lParam)
        {
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            // The nearest monitor is used, so a window partly off screen still gets limits.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);

            if (monitor != System.IntPtr.Zero)
            {
                // While minimized, the last cached monitor is reused, so the maximized limits stay
                // those of the monitor the window was last shown on.
                if (WindowState != WindowState.Minimized || _monitorInfo == null)
                {
                    // cbSize is already set by the field initializer, as GetMonitorInfo requires.
                    CustomWindowBase.MONITORINFO mMi = new CustomWindowBase.MONITORINFO();

                    GetMonitorInfo(monitor, mMi);
                    _monitorInfo = mMi;
                }

                RECT rcWorkingArea = _monitorInfo.rcWork;
                RECT rcMonitorArea = _monitorInfo.rcMonitor;
                // The maximized position is relative to the monitor's top-left corner. For
                // example, monitor top 0 and work top 40 give y = 40, below a top taskbar.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkingArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkingArea.top - rcMonitorArea.top);
                // The maximized size is the work area. A 1920x1080 monitor with a 40-pixel bottom
                // taskbar gives 1920x1040.
                mmi.ptMaxSize.x = Math.Abs(rcWorkingArea.right - rcWorkingArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkingArea.bottom - rcWorkingArea.top);

                // Only windows registered in the dictionary get their track sizes adjusted
                if (windows.ContainsKey(hwnd))
                {
                    System.Drawing.Graphics screenGraphicsContext = System.Drawing.Graphics.FromHwnd(hwnd);
                    float screenDpiX = screenGraphicsContext.DpiX;
                    float screenDpiY = screenGraphicsContext.DpiY;

                    // dwFlags is compared for equality, so only the primary monitor gets DPI
                    // scaling.
                    if (_monitorInfo.dwFlags == MONITORINFOF_PRIMARY) //0x0001 	This is the primary display monitor
                    {
                        // Use a DPI modifier when fetching WPF size information on the primary monitor
                        // The windows.window.MinWidth is the windows min width it's trying to adjust
                        // We multiply the minimum width by screenDpiX / 96, because 96 is the 
                        // standard window size on 100% display scale in Windows
                        // The ratio between a window's actual width and Windows standard window size is the 
                        // scale we need to apply in order to resize the Window to the 
                        // appropriate size on that monitor
                        mmi.ptMinTrackSize.x = Convert.ToInt16(windows[hwnd].MinWidth * (screenDpiX / 96));
                        // The result must fit in Int16; larger or infinite values make
                        // Convert.ToInt16 throw. For example, MinHeight 400 at 144 DPI gives 400 *
                        // 1.5 = 600.
                        mmi.ptMinTrackSize.y = Convert.ToInt16(windows[hwnd].MinHeight * (screenDpiY / 96));
                        // For example, a work-area height of 1040 at 120 DPI gives 1040 * 1.25 =
                        // 1300.
                        mmi.ptMaxTrackSize.y = Convert.ToInt16(mmi.ptMaxSize.y * (screenDpiY / 96));
                        // Outside the maximized state, the maximum track width keeps the value
                        // that arrived in lParam.
                        if (WindowState == WindowState.Maximized)
                        {
                            mmi.ptMaxTrackSize.x = Convert.ToInt16(mmi.ptMaxSize.x * (screenDpiX / 96));
                        }
                    }
                    else
                    {

                        // Non-primary monitors use MinWidth and MinHeight unscaled, and they still
                        // must fit in Int16.
                        mmi.ptMinTrackSize.x = Convert.ToInt16(windows[hwnd].MinWidth);


                        mmi.ptMinTrackSize.y = Convert.ToInt16(windows[hwnd].MinHeight);
                        mmi.ptMaxTrackSize.y = Convert.ToInt16(mmi.ptMaxSize.y);

                        if (WindowState == WindowState.Maximized)
                        {
                            mmi.ptMaxTrackSize.x = Convert.ToInt16(mmi.ptMaxSize.x);
                        }
                    }
                    // adjust working area for autoHide task bar
                    mmi = AdjustWorkingAreaForAutoHide(monitor, mmi);
                }
            }

            // The structure is written back in every case; when no monitor was found, it goes back
            // unchanged.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// This is a class, so an instance is passed to GetMonitorInfo as a pointer, and the fields
        /// follow the Win32 order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MONITORINFO
        {
            /// <summary>
            /// </summary>            
            public Int32 cbSize = Marshal.SizeOf(typeof(MONITORINFO));

            /// <summary>
            /// </summary>            
            public RECT rcMonitor = new CustomWindowBase.RECT();

            /// <summary>
            /// </summary>            
            public RECT rcWork = new RECT();

            /// <summary>
            /// </summary>            
            public Int32 dwFlags = 0;
        }

        /// <summary>
        /// POINT structure required by WINDOWINFO structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            /// <summary>x coordinate of point.</summary>
            public int x;
            /// <summary>y coordinate of point.</summary>
            public int y;

            /// <summary>Construct a point of coordinates (x,y).</summary>
            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// RECT structure required by WINDOWINFO structure
        /// </summary>
        //WinDef.h
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            /// <summary>x position of upper-left corner</summary>
            public int left;
            /// <summary>y position of upper-left corner</summary>
            public int top;
            /// <summary>x position of lower-right corner</summary>
            public int right;
            /// <summary>y position of lower-right corner</summary>
            public int bottom;

            /// <summary>
            /// Empty is all zeros, so ToString prints "RECT {Empty}" for (0,0,0,0).
            /// </summary>
            public static readonly RECT Empty = new RECT();

            public int Width
            {
                get
                {
                    // Width is never negative because of Math.Abs.
                    return Math.Abs(right - left);
                }
            }

            public int Height
            {
                get
                {
                    // Height is bottom minus top without Math.Abs and can be negative.
                    return bottom - top;
                }
            }
            /// <summary>Constructor</summary>
            /// <param name="left">Initializing value of left side</param>
            /// <param name="top">Initializing value of top side</param>
            /// <param name="right">Initializing value of right side</param>
            /// <param name="bottom">Initializing value of bottom side</param>
            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            /// <summary>Copy constructor</summary>
            /// <param name="rcSrc">Rect structure to copy</param>
            public RECT(RECT rcSrc)
            {
                left = rcSrc.left;
                top = rcSrc.top;
                right = rcSrc.right;
                bottom = rcSrc.bottom;
            }

            /// <summary>Tells if rectangle is empty (or invalid)</summary>
            public bool IsEmpty
            {
                get
                {
                    // A zero width or height also counts as empty; for example, (0,0,10,0) is
                    // empty.
                    return left >= right || top >= bottom;
                }
            }

            /// <summary>Returns a string representation for the current Rect structure</summary>
            public override string ToString()
            {
                if (this == Empty)
                {
                    return "RECT {Empty}";
                }
                return "RECT { left : " + left + " / top : " + top + " / right : " + right + " / bottom : " + bottom + " }";
            }

            /// <summary>Determines whether the specified object is a RECT structure equivalent to this RECT structure </summary>
            public override bool Equals(object obj)
            {
                if (!(obj is RECT))
                {
                    return false;
                }
                return (this == (RECT)obj);
            }

            /// <summary>used generate a hash code for the RECT structure. </summary>
            public override int GetHashCode()
            {
                // Equal rectangles always hash alike. The sum also collides, so (0,0,10,10) and
                // (10,10,0,0) both give 20.
                return left.GetHashCode() + top.GetHashCode() + right.GetHashCode() + bottom.GetHashCode();
            }


            /// <summary>Determine if both `RECT` structures have equal values</summary>
            /// <param name="rect1">Rect1 to compare</param>
            /// <param name="rect2">Rect2 to compare</param>
            /// <returns>true is structures have equal values</returns>
            public static bool operator ==(RECT rect1, RECT rect2)
            {
                return (rect1.left == rect2.left && rect1.top == rect2.top && rect1.right == rect2.right && rect1.bottom == rect2.bottom);
            }


            /// <summary>Determine if both `RECT` structures are not equal</summary>
            /// <param name="rect1">Rect1 to compare</param>
            /// <param name="rect2">Rect2 to compare</param>
            /// <returns>true is structures are not equal</returns>
            public static bool operator !=(RECT rect1, RECT rect2)
            {
                return !(rect1 == rect2);
            }
        }

        /// <summary>
        /// MINMAXINFO structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            /// <summary>Reserved; do not use</summary>
            public POINT ptReserved;
            /// <summary>Maximized width and height</summary>
            public POINT ptMaxSize;
            /// <summary>Maximized position for the upper-left corner</summary>
            public POINT ptMaxPosition;
            /// <summary>Minimum tracking width and height</summary>
            public POINT ptMinTrackSize;
            /// <summary>Maximum tracking width and height</summary>
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// RECT structure used when decoding the WM_SIZING lParam.
        /// </summary>
        /// <remarks>Must be named differently than our local RECT structure</remarks>
        private struct wRECT
        {
            /// <summary>
            /// </summary>                
            public Int32 Left;
            /// <summary>
            /// </summary>                
            public Int32 Top;
            /// <summary>
            /// </summary>                
            public Int32 Right;
            /// <summary>
            /// </summary>                
            public Int32 Bottom;
        };

        /// <summary>
        /// Edge of the window being sized, passed in wParam of WM_SIZING.
        /// </summary>
        private enum WMSZ
        {
            /// <summary>
            /// These values must match the Win32 WMSZ codes delivered in wParam of WM_SIZING.
            /// </summary>
            LEFT = 1,
            RIGHT = 2,
            TOP = 3,
            TOPLEFT = 4,
            TOPRIGHT = 5,
            BOTTOM = 6,
            BOTTOMLEFT = 7,
            BOTTOMRIGHT = 8
        }

        /// <summary>
        /// This method will implement the helper method to prevent the
        /// maximize due to a StateChanged.  Attach this method to the 
        /// window that is being used and signal off so that it cant maximize
        /// </summary>
        /// <param name="sender">The object causing this method to execute named window.</param>
        /// <param name="e">Describes what EventArgs caused this method to execute.</param>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            //Call Maximize of the Window
            IsMaximized = WindowState == WindowState.Maximized;
        }

        /// <summary>
        /// Adjusts the window max size and position to work with autohide taskbars attached to both    
        /// primary and secondary monitors
        /// </summary>            
        /// <param name="monitor">Handle to a monitor</param>
        /// <param name="mmi">The current set of setting to adjust</param>
        private MINMAXINFO AdjustWorkingAreaForAutoHide(IntPtr monitor, MINMAXINFO mmi)
        {
 
           // Without a taskbar window, nothing is adjusted.
           IntPtr hwnd = Screen.FindWindow(Screen.TaskBarName, null);

            if (hwnd == IntPtr.Zero)
            {
                return mmi;
            }

            // In case of move between monitors                   
            IntPtr targetMonitorHandle = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            // The adjustment applies only when the taskbar sits on the same monitor as this
            // window.
            if (!monitor.Equals(targetMonitorHandle))
            {
                return mmi;
            }

            Screen.APPBARDATA msgData = new Screen.APPBARDATA();
            // cbSize must be set before SHAppBarMessage reads the structure.
            msgData.cbSize = Marshal.SizeOf(msgData);
            msgData.hWnd = hwnd;

            // Expects return of int but it has the wrong signature
            Screen.SHAppBarMessage((IntPtr)Screen.ABM_GETTASKBARPOS, ref msgData);
            // The edge is derived from the taskbar rectangle filled in by ABM_GETTASKBARPOS just
            // above.
            int edge = Screen.GetEdge(msgData.rc);

            // No taskBar, nothing to adjust
            int taskbarState = (int)Screen.SHAppBarMessage((IntPtr)Screen.ABM_GETSTATE, ref msgData);
            // Only an auto-hide taskbar changes the limits; a regular taskbar is already outside
            // the work area.
            if (!Screen.IsAutoHide((Screen.AppBarStates)taskbarState))
            {
                return mmi;
            }

            switch (edge)
            {
                case Screen.ABE_LEFT:
                    // A one-pixel strip is left free on the taskbar's side. For example, position
                    // 0 becomes 1 and width 1920 becomes 1919.
                    mmi.ptMaxPosition.x += 1;
                    mmi.ptMaxTrackSize.x -= 1;
                    mmi.ptMaxSize.x -= 1;
                    break;
                // The window keeps its position, and 1 pixel is taken off its width on the right.
                case Screen.ABE_RIGHT: // width fix
                    mmi.ptMaxSize.x -= 1;
                    mmi.ptMaxTrackSize.x -= 1;
                    break;
                // The window starts 1 pixel lower and is 1 pixel shorter.
                case Screen.ABE_TOP:
                    mmi.ptMaxPosition.y += 1;
                    mmi.ptMaxTrackSize.y -= 1;
                    mmi.ptMaxSize.y -= 1;
                    break;
                // The window keeps its position, and 1 pixel is taken off its height at the
                // bottom.
                case Screen.ABE_BOTTOM: // height fix
                    mmi.ptMaxSize.y -= 1;
                    mmi.ptMaxTrackSize.y -= 1;
                    break;
                // An unrecognized edge leaves the limits unchanged.
                default:
                    return mmi;
            }
            return mmi;
        }

        /// <summary>
        /// Removes a window from the "registry"
        /// </summary>
        /// <param name="sender">The window being removed</param>
        /// <param name="e">The EventArgs containing the description of the event</param>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            // The loop breaks right after Remove, because continuing to enumerate a changed
            // Dictionary throws InvalidOperationException.
            foreach (KeyValuePair<IntPtr, CustomWindowBase> entry in windows)
            {
                if (entry.Value == this)
                {
                    windows.Remove(entry.Key);
                    break;
                }
            }
        }

        //DependencyProperties for bindings
        public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register(
            "IsMaximized", typeof(bool), typeof(CustomWindowBase), new PropertyMetadata(false));
        /// <summary>
        /// This mirrors WindowState for bindings and is updated in SourceInitialized and
        /// StateChanged.
        /// </summary>
        public bool IsMaximized
        {
            get { return (bool)GetValue(IsMaximizedProperty); }
            set { SetValue(IsMaximizedProperty, value); }
        }

        #region Quicker Window Moving

        //Mouse location based off delta when we maximize
        Point mouseDelta;

        /// <summary>
        /// This method handles when the user clicks on the header of the window to 
        /// move the window around on their screen
        /// </summary>
        /// <param name="sender">The object causing this method to function.</param>
        /// <param name="e">An EventArgs describing the event causing method to function.</param>
        public void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With CanMaximize false, a double-click does nothing, since it is neither maximized
            // nor dragged.
            if (e.ClickCount > 1 && this.CanMaximize)
            {
                Maximize_Click(sender, new RoutedEventArgs());
            }
            //If this is the first click, we set a reference point for our mouse move calculations
            else if (e.ClickCount == 1)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    // A maximized window is not dragged yet; the press point is stored so
                    // MouseMove can decide when a drag really starts.
                    mouseDelta = e.GetPosition(this);
                }
                else if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws unless the left button is down, hence the check.
                    this.DragMove();
                }
            }
        }

        /// <summary>
        /// This method handles when the user is moving the window around on their
        /// screen.
        /// </summary>
        /// <param name="sender">The object causing this method to function.</param>
        /// <param name="e">An EventArgs describing the event causing method to function.</param>
        public void Header_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.WindowState != WindowState.Maximized)
            {
                return;
            }

            // (0,0) means no press is recorded. A press exactly on the window's top-left pixel is
            // treated the same way.
            if (mouseDelta.X == 0 && mouseDelta.Y == 0)
            {
                return;
            }

            Vector d = e.GetPosition(this) - mouseDelta;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // The window is restored only after the pointer moves past the system drag
                // threshold, so a plain click leaves it maximized.
                if (Math.Abs(d.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(d.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    //Unmaximize the window, and calculate the mouse position where it will be after unmaximizing
                    TurnOffMaximizeAndCalcMousePos(e);

                    //Move the window to the middle of the screen under the cursor
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        this.DragMove();
                    }
                }
            }
        }

        /// <summary>
        /// This method turns off the maximize status of the window
        /// </summary>
        /// <param name="e">Arguments of the event going on, mouse.</param>
        private void TurnOffMaximizeAndCalcMousePos(MouseEventArgs e)
        {
            // The position is read before restoring, to find the monitor under the cursor while
            // the window still covers it.
            Point mousePosActual = e.GetPosition(this);

            // Use the new Screen class to determine where to put the cursor when the window is going to be moved next
            Screen screenCurActual = Screen.FromPoint(this.PointToScreen(mousePosActual));
            // The width is taken before the state change, from the monitor the window was
            // maximized on.
            double monitorWidth = screenCurActual.Bounds.Width;
            this.WindowState = WindowState.Normal;

            //Calculate the middle of our window, and set it to that offset
            mousePosActual = e.GetPosition(this);
            // This centres the restored window under the cursor. For example, mouse X 900 and
            // width 800 give a left of 500.
            double newMiddle = mousePosActual.X - (this.ActualWidth / 2);
            double mousePos = 0;
            // When the centred left would be zero or less, the window is aligned to the monitor's
            // left edge.
            if (newMiddle > 0)
            {
                // The right edge is kept inside the monitor; for example, width 1920, left 1500
                // and window 800 give 1120. Bounds.Left is then added, so a second monitor at 1920
                // shifts everything by 1920.
                mousePos = newMiddle + this.ActualWidth >= monitorWidth ? monitorWidth - this.ActualWidth : newMiddle;
            }
            //Adjust for multi-monior configurations            
            mousePos += screenCurActual.Bounds.Left;
            //Set the position of the window
            this.Left = mousePos;
        }

        /// <summary>
        /// This method sets the mouse delta to 0 once the 
        /// mouse is no longer clicked down when on the window
        /// header.
        /// </summary>
        /// <param name="sender">The object causing this method to function.</param>
        /// <param name="e">An EventArgs describing the cause and effect of this method running.</param>
        public void Header_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the delta makes later moves without a fresh press on the header do nothing.
            mouseDelta.X = mouseDelta.Y = 0;
        }

        /// <summary>
        /// This method handles when the user wants to maximize
        /// the window via an event.
        /// </summary>
        /// <param name="sender">The object causing this method to function.</param>
        /// <param name="e">An EventArgs describing the cause and effect of this method running.</param>
        public void Maximize_Click(object sender, RoutedEventArgs e)
        {
            //Toggle maximize when we click the button
            this.WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        #endregion

        #region Keep Window on Screen

        /// <summary>
        /// Sets the window size to be smaller, if it's larger than the 
        /// screen it's on, after it's preset and before it's visible.
        /// </summary>
        /// <param name="sender">The object causing this method functionality</param>
        /// <param name="e">An event description of the event causing the functionality</param>
        private static void WindowBase_Loaded(object sender, EventArgs e)
        {
            Window win = sender as Window;

            // Only FloatWindow instances are pulled back on screen.
            if (win is FloatWindow.FloatWindow)
            {
                IntPtr winHandle = new WindowInteropHelper(win).Handle;

                //Check if we are on a 256 color screen...if so, windows isn't giving us valid information from MonitorFromRect
                if (MonitorFromWindow(winHandle, MONITOR_DEFAULTTONULL) == IntPtr.Zero)
                {
                    // This runs only when the window touches no monitor. It is then shrunk to the
                    // nearest monitor's work area and placed at its top-left corner.
                    IntPtr hmonitor = MonitorFromWindow(winHandle, MONITOR_DEFAULTTONEAREST);
                    if (hmonitor != IntPtr.Zero)
                    {
                        CustomWindowBase.MONITORINFO monitorInfo = new CustomWindowBase.MONITORINFO();
                        GetMonitorInfo(hmonitor, monitorInfo);
                        CustomWindowBase.RECT bounds = monitorInfo.rcWork;

                        if (win.ActualWidth > bounds.Width)
                            win.Width = bounds.Width;
                        if (win.ActualHeight > bounds.Height)
                            win.Height = bounds.Height;
                        win.Left = bounds.left;
                        win.Top = bounds.top;
                    }
                }
            }
        }
        #endregion

        private const int WM_GETMINMAXINFO = 0x0024;
        private const int WM_EXITSIZEMOVE = 0x0232;
        private const int WM_SIZING = 0x0214;
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        /// <summary>
        /// This is the dwFlags value GetMonitorInfo reports for the primary monitor.
        /// </summary>
        private const int MONITORINFOF_PRIMARY = 0x00000001;

        //A static setting of windows and their handles
        private static Dictionary<IntPtr, CustomWindowBase> windows = new Dictionary<IntPtr, CustomWindowBase>();
        //Monitor Info structure
        private MONITORINFO _monitorInfo = null;


        //A source of the HWND to be used to convert points from what size the HWND works in to the correct screen size
        private HwndSource m_HwndSource;
    }
}
